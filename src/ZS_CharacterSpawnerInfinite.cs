/*
 * Keeps a set number of zombies alive around the spawner. Awake gathers the spawn candidates from
 * a direct list and from processors. Each death lowers the counts, and Update waits spawnAfter
 * seconds from the last drop before refilling to amountAliveNeeded with random candidates. It
 * places them at random points in a donut-shaped area and reports each spawn to the wave server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_CharacterSpawnerInfinite : ZS_MonoBehaviour, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	protected void Awake()
	{
		// The list is copied first, so zombies added from processors do not change the serialized
		// array.
		this.potentialSpawnList = new List<ZS_ZombieController>(this.spawnList);
		foreach (ZS_ZombieProcessor processor in this.processorList)
		{
			foreach (ZS_ZombieController item in processor.GetZombies())
			{
				this.potentialSpawnList.Add(item);
			}
		}
	}

	protected void Update()
	{
		// A death lowers amountShouldBeAlive, so this restarts the respawn delay; at start-up it
		// is 0, so the first spawns also wait spawnAfter seconds.
		if (this.amountShouldBeAlive < this.amountAliveNeeded)
		{
			this.amountShouldBeAlive = this.amountAliveNeeded;
			this.lastChange = Time.time;
		}
		if (Time.time >= this.lastChange + this.spawnAfter)
		{
			// Example: with 3 needed and one death, the count drops to 2, the timer restarts, and
			// one zombie spawns 5 seconds later.
			while (this.amountAlive < this.amountAliveNeeded)
			{
				ZS_ZombieController zombieController = UnityEngine.Object.Instantiate<ZS_ZombieController>(RandWrapper.Random<ZS_ZombieController>(this.potentialSpawnList));
				// Each spawned copy is watched for its own death, which lowers the counts again.
				zombieController.CharacterController.callback_OnCharacterDied.Register(this);
				zombieController.gameObject.SetActive(true);
				zombieController.transform.SetParent(base.transform);
				// The point is picked in the XZ plane around the spawner and placed at the
				// spawner's own height.
				zombieController.transform.position = this.spawnArea.GetRandomPosition(((ZS_Vector3)base.transform.position).XZ).XZY(base.transform.position.y);
				this.amountAlive += 1U;
				ZS_WaveSystemServer.Instance.ZombieSpawnedExternal(zombieController, ZS_WaveSystemServer.Instance.CurrentWave, 1, 1f, 1f, true, 0);
			}
		}
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		// The listener is removed because each character is counted only once.
		character.callback_OnCharacterDied.Unregister(this);
		this.amountAlive -= 1U;
		this.amountShouldBeAlive -= 1U;
	}

	protected void OnDrawGizmosSelected()
	{
		this.spawnArea.DrawGizmo(base.transform.position, Color.blue);
	}

	[SerializeField]
	private ZS_ZombieController[] spawnList;

	[SerializeField]
	private ZS_ZombieProcessor[] processorList;

	private uint amountAlive;

	private uint amountShouldBeAlive;

	[SerializeField]
	private uint amountAliveNeeded = 1U;

	[SerializeField]
	private float spawnAfter = 5f;

	[SerializeField]
	private ZS_SquaredDonut spawnArea;

	private List<ZS_ZombieController> potentialSpawnList;

	private float lastChange;
}
