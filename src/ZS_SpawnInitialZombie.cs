/*
 * Spawns configured zombie groups at random points in a donut-shaped area around this object and,
 * when the game intro starts, culls each group down to a number to keep. StartSpawning runs a
 * coroutine that waits half a second and then spawns each entry's count. Each zombie is registered
 * with the wave system and tracked in its entry's spawnedZombies. At intro start the host first
 * drops destroyed entries, then kills the earliest spawned zombies so that only the last keepAlive
 * remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ZS_SpawnInitialZombie : ZS_MonoBehaviour, ZS_IOnGameIntroStarted, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	[SerializeField]
	private ToSpawn[] spawnList;
	[SerializeField]
    private ZS_SquaredDonutCollection spawnArea;
	[SerializeField]
	private DatabaseValueInt startingZombieHealth;
	[SerializeField]
	private DatabaseValueFloat startingZombieDamageMod;

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameIntroStarted>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameIntroStarted>(this);
	}

	void ZS_IOnGameIntroStarted.OnGameIntroStarted()
	{
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
            foreach (var it in spawnList)
            {
				for (int i = 0; i < it.spawnedZombies.Count; i++)
				{
					// Unity's null check also catches destroyed zombies; i-- rechecks the slot
					// that the removal shifted down.
					if (it.spawnedZombies[i] == null)
					{
						it.spawnedZombies.RemoveAt(i);
						i--;
					}
				}

                // For example, 5 zombies with keepAlive 2 start at i = 2 and kill indices 2, 1 and
                // 0, leaving the two spawned last. When keepAlive is at least the count, the loop
                // does not run.
                for (int i = it.spawnedZombies.Count - it.keepAlive - 1; i >= 0; i--)
				{
					it.spawnedZombies[i].CharacterController.KillCharacter(new ZS_Vector3(), new DeathCircumstance(true, gameObject, PlayerIdentity.kInvalidPlayerIdentity));
					it.spawnedZombies.RemoveAt(i);
				}

			}

		}
	}

	public void StartSpawning()
	{
		StartCoroutine(SpawnZombies());
	}

	IEnumerator SpawnZombies()
	{
		yield return new WaitForSeconds(0.5f);

		foreach (var it in spawnList)
		{
			for (int i = 0; i < it.count; i++)
			{
				PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
				// Spawning goes ahead offline or as host; a connected non-host breaks out of this
				// entry's loop, and every later entry hits the same check.
				if (matchmaking.IsConnected && (!matchmaking.IsConnected || !matchmaking.AreWeHost))
				{
					break;
				}

				ZS_ZombieController spawnedZombie = ZS_ZombieManagerServer.SpawnZombieFromType(it.type);
				it.spawnedZombies.Add(spawnedZombie);

				ZS_Vector2 pos = spawnArea.GetRandomPosition(new ZS_Vector2(transform.position.x, transform.position.z));
				// The random 2D point is placed at this spawner's height.
				spawnedZombie.transform.position = pos.XZY(transform.position.y);

				SingletonBase<ZS_WaveSystemServer>.Instance.ZombieSpawnedExternal(spawnedZombie, startingZombieDamageMod, 1, true, startingZombieHealth);

				spawnedZombie.CharacterController.Initialise();
				it.alive++;
			}
		}
	}

    protected void OnDrawGizmosSelected()
    {
        spawnArea.DrawGizmo( transform.position, Color.blue );
    }

    [System.Serializable]
	private class ToSpawn
    {
		public EZombieType type; 
		public int count;
		public int keepAlive;
		/// <summary>
		/// Runtime bookkeeping, not saved with the asset.
		/// </summary>
		[System.NonSerialized]
		public int alive;
		[System.NonSerialized]
		public List<ZS_ZombieController> spawnedZombies = new List<ZS_ZombieController>();
	}
}
