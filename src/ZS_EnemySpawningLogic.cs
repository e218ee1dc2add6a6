/*
 * Spawns extra zombies of the configured type on a host-side timer, alternating between random
 * positions in the wave area and a fixed set of vortex locations chosen at initialisation. On the
 * host, OnInitialise picks vortex positions from the current floor's spawn points, shows the
 * vortex effects and sends the positions to the other peers. Update then runs queued spawns that
 * are due and issues new spawns for each elapsed interval. A vortex spawn first plays a sound, and
 * the zombie appears halfway through the clip; the host sends the sound event so clients play it
 * too. spawnLocations, spawningAhead and the pooled audio sources are shared by these paths and
 * cleared in OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ZS_EnemySpawningLogic : ZS_MonoBehaviour
{
	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_Health> health;

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_NetworkedMonoBehaviour> networkBehaviour;

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_CharacterControl> characterControl;

	[SerializeField]
	private float spawnDistance = 25f;

	[SerializeField]
	private EZombieType zombieType;

	[SerializeField]
	private float spawnEvery;

	[SerializeField]
	private int nrSpawnsAtNormal = 5;

	[SerializeField]
	private int nrSpawnsAtVortex = 1;

	/// <summary>
	/// Interval actually used between spawns: spawnEvery divided by the wave factor computed in
	/// OnInitialise.
	/// </summary>
	private float spawnEveryActual;

	/// <summary>
	/// Time of the last counted spawn tick. It advances in whole intervals, so leftover time
	/// carries into the next frame.
	/// </summary>
	private float lastSpawn;

	[SerializeField]
	private ZS_RFX4EffectSettings particlePrefab;

	[SerializeField]
	private AudioCollection dogSpawingSound;

	[SerializeField]
	private float maxSpawningArea;

	/// <summary>
	/// Vortex positions picked on the host in OnInitialise; Update cycles through them with
	/// vortexIndex.
	/// </summary>
	private List<Vector3> spawnLocations = new List<Vector3>();

	/// <summary>
	/// Pending vortex spawns, each a position paired with the Time.time at which SpawnZombie should
	/// run; only the host adds entries.
	/// </summary>
	private List<KeyValuePair<Vector3, float>> spawningAhead = new List<KeyValuePair<Vector3, float>>();

	/// <summary>
	/// Counts spawn ticks; its value modulo nrSpawnsAtNormal + nrSpawnsAtVortex decides between a
	/// normal and a vortex spawn.
	/// </summary>
	private int spawnIndex;

	private int vortexIndex;

	private List<ZS_RFX4EffectSettings> spawnedParticlePrefabs = new List<ZS_RFX4EffectSettings>();

	[SerializeField]
	private AudioSource audioSourcePrefab;

	/// <summary>
	/// Pooled audio sources paired with the time their clip ends; Update deactivates expired ones
	/// and SpawnZombieLater reuses inactive ones.
	/// </summary>
	private List<KeyValuePair<AudioSource, float>> audioSources = new List<KeyValuePair<AudioSource, float>>();

	public ZS_Health Health => health.GetComponent;

	public ZS_NetworkedMonoBehaviour NetworkBehaviour => networkBehaviour.GetComponent;

	public ZS_CharacterControl CharacterControl => characterControl.GetComponent;

	public ZS_EnemySpawningLogic()
	{
		health = new CachedComponent<ZS_Health>(this);
		networkBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this);
		characterControl = new CachedComponent<ZS_CharacterControl>(this);
	}

	protected void Awake()
	{
		// These handlers let peers receive the host's vortex positions and spawn-sound events.
		NetworkBehaviour.Register<CreateSpawningPointMessage>(OnMessage);
		NetworkBehaviour.Register<PlaySpawnAudioMessage>(OnMessage);
		// Setup is deferred to character initialisation because OnInitialise reads the current
		// wave and the player positions.
		CharacterControl.OnInitialiseCallback.AddListener(OnInitialise);
	}

	private void OnInitialise()
	{
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		// Only the host chooses locations; other peers get them through
		// CreateSpawningPointMessage.
		if (!matchmaking.AreWeHost)
		{
			return;
		}
		// Example: wave 25 gives floor(2.5) = 2, so spawns come twice as often as spawnEvery;
		// waves 0 to 19 all give factor 1 because of the Max.
		int waveFactor = Mathf.Max(1, Mathf.FloorToInt((float)SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave / 10f));
		spawnEveryActual = spawnEvery / (float)waveFactor;
		lastSpawn = Time.time;
		List<ZS_PlayerControl> allPlayers = ZS_PlayerManagerClient.GetAllPlayers();
		// The spawn-point set is indexed by the current floor; a null entry logs and returns
		// without choosing any vortexes.
		ZS_BarkrexSpawnPoints instance = ZS_BarkrexSpawnPoints.sSpawns[SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex];
		if (instance == null)
		{
			DebugWrapper.LogException("There is no barkrex instance for a given floor index", DebugWrapper.ErrorSeverity.Lowest);
			return;
		}
		int vortexCount = instance.VortexCount;
		List<KeyValuePair<Vector3, float>> list = new List<KeyValuePair<Vector3, float>>(instance.SpawnPoints.Count);
		foreach (Vector3 spawnPoint in instance.SpawnPoints)
		{
			// Each point is moved to the smoothed terrain height and a valid position, then paired
			// with its squared horizontal distance to the nearest player (float.MaxValue when
			// there are no players).
			ZS_Vector3 position = spawnPoint;
			position.y = SingletonBase<ZS_HeightInformation>.Instance.GetTerrainHeightSmooth(position.x, position.z);
			position = ZS_BuildingManager.GetValidPlayerPosition(position);
			float closestDistance = float.MaxValue;
			foreach (ZS_PlayerControl item in allPlayers)
			{
				ZS_Vector3 offset = item.transform.position - position;
				offset.y = 0f;
				float sqrMagnitude = offset.sqrMagnitude;
				if (sqrMagnitude < closestDistance)
				{
					closestDistance = sqrMagnitude;
				}
			}
			list.Add(new KeyValuePair<Vector3, float>(position, closestDistance));
		}
		// The removal loop below relies on the nearest points coming first once the list is sorted
		// by distance.
		QuickSort.Sort(list, 0, list.Count - 1, sQuickSortDistances);
		// Squared, to match the squared distances. Example: spawnDistance 25 gives 625, so points
		// within 25 units of a player are dropped.
		float minDistance = spawnDistance * spawnDistance;
		// Stops once only vortexCount points remain, so near points are kept rather than leaving
		// too few. Example: 6 points, vortexCount 3, 4 near: three are removed and one near point
		// stays.
		while (list.Count > vortexCount && list[0].Value < minDistance)
		{
			list.RemoveAt(0);
		}
		spawnLocations.Clear();
		// Picks up to vortexCount distinct points at random; fewer when the list is shorter.
		for (int i = 0; i < vortexCount && list.Count > 0; i++)
		{
			int index = RandWrapper.RandomExclusive(0, list.Count);
			spawnLocations.Add(list[index].Key);
			list.RemoveAt(index);
		}
		SpawnVortexes(spawnLocations);
		if (matchmaking.ShouldSendMessages)
		{
			CreateSpawningPointMessage addition = ObjectPoolingSystem.GetInstance<CreateSpawningPointMessage>();
			addition.Set(spawnLocations);
			NetworkBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.EveryoneElse, addition);
		}
		// Resetting both counters restarts the cycle with normal spawns first and the first
		// vortex.
		spawnIndex = 0;
		vortexIndex = 0;
	}

	protected void OnDisable()
	{
		// Hides the effects and destroys the pooled audio objects. Pending spawns in spawningAhead
		// are dropped without being spawned.
		for (int i = 0; i < spawnedParticlePrefabs.Count; i++)
		{
			spawnedParticlePrefabs[i].IsVisible = false;
		}
		spawnedParticlePrefabs.Clear();
		foreach (KeyValuePair<AudioSource, float> audioSource in audioSources)
		{
			if (audioSource.Key != null)
			{
				UnityEngine.Object.Destroy(audioSource.Key.gameObject);
			}
		}
		audioSources.Clear();
		spawnLocations.Clear();
		spawningAhead.Clear();
	}

	protected void Update()
	{
		// A dead spawner does nothing at all, not even expiring audio sources.
		if (Health.IsDead)
		{
			return;
		}
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if (!matchmaking.IsConnected)
		{
			return;
		}
		// Runs on every connected peer, because clients also play spawn sounds received by
		// message.
		foreach (KeyValuePair<AudioSource, float> audioSource in audioSources)
		{
			if (audioSource.Key.gameObject.activeSelf && audioSource.Value <= Time.time)
			{
				audioSource.Key.gameObject.SetActive(value: false);
			}
		}
		if (!matchmaking.AreWeHost)
		{
			return;
		}
		// Decrementing i and j after RemoveAt keeps the loop on the element that shifted into the
		// removed slot.
		int i = spawningAhead.Count;
		for (int j = 0; j < i; j++)
		{
			KeyValuePair<Vector3, float> keyValuePair = spawningAhead[j];
			if (keyValuePair.Value <= Time.time)
			{
				SpawnZombie(keyValuePair.Key);
				spawningAhead.RemoveAt(j);
				i--;
				j--;
			}
		}
		// Whole intervals elapsed. Example: interval 2 and 5.3 s elapsed give 2 spawns; lastSpawn
		// moves on by 4, and the remaining 1.3 s carries over.
		int spawnCount = Mathf.FloorToInt((Time.time - lastSpawn) / spawnEveryActual);
		if (spawnCount <= 0)
		{
			return;
		}
		lastSpawn += spawnEveryActual * (float)spawnCount;
		for (int k = 0; k < spawnCount; k++)
		{
			// The wave system can refuse; queued spawns are passed in so they count. Breaking
			// discards the remaining ticks, since lastSpawn has already advanced.
			if (!SingletonBase<ZS_WaveSystemServer>.Instance.CanSpawnZombie(spawningAhead.Count))
			{
				break;
			}
			// Example with 5 normal and 1 vortex: ticks 0 to 4 are normal, 5 is a vortex spawn, 6
			// to 10 are normal again.
			if (spawnIndex++ % (nrSpawnsAtNormal + nrSpawnsAtVortex) < nrSpawnsAtNormal)
			{
				SpawnZombie(SingletonBase<ZS_ZombieManagerServer>.Instance.GetRandomPosition(SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave, 2f, maxSpawningArea));
				continue;
			}
			if (spawnLocations.Count == 0 || spawnLocations.Count <= vortexIndex)
			{
				DebugWrapper.LogException($"Unable to spawn zombie at spawn location index {vortexIndex}, as there are in total {spawnLocations.Count} spawns", DebugWrapper.ErrorSeverity.FatalError);
			}
			else
			{
				// A random clip index is passed along so that clients play the same clip.
				SpawnZombieLater(spawnLocations[vortexIndex], RandWrapper.RandomExclusive(0, dogSpawingSound.Length));
			}
			// Advances round-robin only with more than one location; with one location the index
			// stays 0.
			if (spawnLocations.Count > 1)
			{
				vortexIndex = (vortexIndex + 1) % spawnLocations.Count;
			}
		}
	}

	/// <summary>
	/// Plays a spawn clip at the position on any peer; on the host it also queues the spawn at half
	/// the clip length and forwards the event. Example: a 3 s clip spawns the zombie 1.5 s later.
	/// </summary>
	private void SpawnZombieLater(Vector3 position, int playIndex)
	{
		// The clamp keeps an index that arrived over the network inside the clip array.
		AudioClip audioClip = dogSpawingSound[Mathf.Clamp(playIndex, 0, dogSpawingSound.Length - 1)];
		float length = audioClip.length;
		AudioSource audioSource = null;
		// Reuses the first inactive source; it is removed here and re-added below with its new end
		// time.
		for (int i = 0; i < audioSources.Count; i++)
		{
			KeyValuePair<AudioSource, float> keyValuePair = audioSources[i];
			if (!keyValuePair.Key.gameObject.activeSelf)
			{
				audioSource = keyValuePair.Key;
				audioSources.RemoveAt(i);
				break;
			}
		}
		if (audioSource == null)
		{
			audioSource = UnityEngine.Object.Instantiate(audioSourcePrefab, position, Quaternion.identity);
		}
		else
		{
			audioSource.transform.position = position;
		}
		audioSources.Add(new KeyValuePair<AudioSource, float>(audioSource, Time.time + length));
		audioSource.clip = audioClip;
		audioSource.gameObject.SetActive(value: true);
		audioSource.Play();
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		// Clients reaching this through PlaySpawnAudioMessage only play the sound; they neither
		// queue a spawn nor resend.
		if (matchmaking.AreWeHost)
		{
			spawningAhead.Add(new KeyValuePair<Vector3, float>(position, Time.time + length * 0.5f));
			if (matchmaking.ShouldSendMessages)
			{
				PlaySpawnAudioMessage addition = ObjectPoolingSystem.GetInstance<PlaySpawnAudioMessage>();
				addition.Set(position, playIndex);
				NetworkBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.EveryoneElse, addition);
			}
		}
	}

	private void SpawnZombie(Vector3 position)
	{
		// Creates a zombie of zombieType, places it and registers it with the wave system.
		ZS_ZombieController zombieController = ZS_ZombieManagerServer.SpawnZombieFromType(zombieType);
		zombieController.transform.position = position;
		SingletonBase<ZS_WaveSystemServer>.Instance.ZombieSpawnedExternal(zombieController);
	}

	protected void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		foreach (Vector3 spawnLocation in spawnLocations)
		{
			Gizmos.DrawWireSphere(spawnLocation, 1f);
		}
	}

	private void SpawnVortexes(List<Vector3> positions)
	{
		spawnedParticlePrefabs.Clear();
		spawnedParticlePrefabs.Capacity = positions.Count;
		// The loop bound is the Capacity set just above, which equals positions.Count.
		for (int i = 0; i < spawnedParticlePrefabs.Capacity; i++)
		{
			ZS_RFX4EffectSettings effect = ZS_GlobalPoolingSystem.SpawnPrefab(particlePrefab, (ZS_Vector3)positions[i]);
			effect.IsVisible = true;
			spawnedParticlePrefabs.Add(effect);
		}
	}

	private void OnMessage(CreateSpawningPointMessage message)
	{
		SpawnVortexes(message.Positions);
	}

	private void OnMessage(PlaySpawnAudioMessage message)
	{
		SpawnZombieLater(message.Position, message.PlayIndex);
	}

	/// <summary>
	/// Sort key for the distance pairs: the squared player distance stored as the pair's Value.
	/// </summary>
	private static readonly QuickSort_Distances sQuickSortDistances = new QuickSort_Distances();

	private class QuickSort_Distances : QuickSort.ValueGetter<KeyValuePair<Vector3, float>>
	{
		public override float GetValue(KeyValuePair<Vector3, float> obj)
		{
			return obj.Value;
		}
	}

	public class CreateSpawningPointMessage : InstancedGameMessage
	{
		public List<Vector3> Positions = new List<Vector3>();

		public CreateSpawningPointMessage()
			: base(EInstancedGameMessages.EnemySpawningLogic_SpawnVFX)
		{
		}

		public void Set(List<Vector3> positions)
		{
			Positions.Clear();
			Positions.AddRange(positions);
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			// The count is serialized first so the reader knows how many x, y, z triples follow.
			byte b = 0;
			if (parser.IsWriting)
			{
				b = (byte)Positions.Count;
			}
			parser.Serialize(ref b, "Count");
			// Reading and writing use the same order: x, y, then z for each position.
			if (parser.IsReading)
			{
				Positions.Clear();
				// Grows capacity once for b entries before the adds.
				if (Positions.Capacity < b)
				{
					Positions.Capacity = b;
				}
				for (int i = 0; i < b; i++)
				{
					float value = 0f;
					float value2 = 0f;
					float value3 = 0f;
					parser.Serialize(ref value, "pos_x");
					parser.Serialize(ref value2, "pos_x");
					parser.Serialize(ref value3, "pos_x");
					Positions.Add(new Vector3(value, value2, value3));
				}
			}
			else
			{
				for (int j = 0; j < b; j++)
				{
					Vector3 vector = Positions[j];
					float value4 = vector.x;
					float value5 = vector.y;
					float value6 = vector.z;
					parser.Serialize(ref value4, "pos_x");
					parser.Serialize(ref value5, "pos_x");
					parser.Serialize(ref value6, "pos_x");
				}
			}
		}
	}

	public class PlaySpawnAudioMessage : InstancedGameMessage
	{
		public int PlayIndex;

		/// <summary>
		/// The position is stored in a CompressedVector3, which parses itself in OnParse.
		/// </summary>
		private CompressedVector3 compressedPosition = new CompressedVector3(2);

		public Vector3 Position
		{
			get
			{
				return compressedPosition.v;
			}
			set
			{
				compressedPosition.v = value;
			}
		}

		public PlaySpawnAudioMessage()
			: base(EInstancedGameMessages.EnemySpawningLogic_PlaySpawnAudio)
		{
		}

		public void Set(Vector3 position, int playIndex)
		{
			Position = position;
			PlayIndex = playIndex;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			compressedPosition.Parse(parser);
			parser.Serialize(ref PlayIndex, 3);
		}
	}
}
