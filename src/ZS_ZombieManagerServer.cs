/*
 * Tracks zombies on the authoritative side (offline, or as host), chooses spawn positions, pays
 * rewards and streams zombie movement to the other peers. OnAwake groups zombie prefabs by type
 * and hooks CurrentUpdate to the network tick and OnMessage to incoming movement batches.
 * OnZombieSpawned records each spawn's parameters and forwards it to the local client and to the
 * other peers. SyncGivenPlayer later replays those records to a single player. The damage and
 * death callbacks, registered only while enabled, pay cash and score and clear records, but only
 * where ShouldExecute holds. Local kill stats are counted on every peer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using static PlatformIntegration_Networking;
using UnityEngine.Events;


/// <summary>
/// Expects ZS_NetworkedMonoBehaviour and ZS_ZombieManagerClient on the same GameObject, because
/// both cached components are resolved with FromSelf.
/// </summary>
public class ZS_ZombieManagerServer : Singleton<ZS_ZombieManagerServer>, ZS_IOnPlayerDoDamageToZombie, GlobalCallbackSystem.GlobalCallbackInterface, ZS_IOnZombieDied
{
	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_NetworkedMonoBehaviour> networkedComponent;
	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_ZombieManagerClient> client;

	private ZS_NetworkedMonoBehaviour NetworkedComponent { get { return this.networkedComponent.GetComponent; } }
	private ZS_ZombieManagerClient Client { get { return this.client.GetComponent; } }
	private static bool IsConnected { get { return PlatformIntegrationBase.Matchmaking.IsConnected; } }
	private static bool IsHost { get { return PlatformIntegrationBase.Matchmaking.AreWeHost; } }
	/// <summary>
	/// True offline (not connected) or when this peer is host, so single-player and the host both
	/// run reward and bookkeeping logic while plain clients skip it.
	/// </summary>
	private static bool ShouldExecute { get { return !ZS_ZombieManagerServer.IsConnected || ZS_ZombieManagerServer.IsHost; } }

	/// <summary>
	/// One entry per recorded spawn, added in OnZombieSpawned and removed in OnZombieDied only when
	/// ShouldExecute; SyncGivenPlayer resends exactly these entries.
	/// </summary>
	private List<ZombieSpawn> zombies = new List<ZombieSpawn>();

	/// <summary>
	/// A type gets a key only once it has at least one prefab, so key presence means the type can
	/// spawn; InvalidZombieType is never a key.
	/// </summary>
	private Dictionary<EZombieType, List<ZS_ZombieController>> zombiePrefabs = new Dictionary<EZombieType, List<ZS_ZombieController>>();
	/// <summary>
	/// Scratch list shared across GetRandomPosition calls; it is cleared at the start of each call,
	/// so its contents only last until the next call.
	/// </summary>
	private List<ZS_SpawnArea> tempSpawnAreaCollection = new List<ZS_SpawnArea>();

	[SerializeField]
	private ZS_Skill_IncreaseHelper skillIncreaseCashFromZombies = new ZS_Skill_IncreaseHelper(true, 1.0f);
	[SerializeField]
	private ZS_Skill_IncreaseHelper skillRewardForZombieKills = new ZS_Skill_IncreaseHelper(true, 0.0f);

	public ZS_ZombieManagerServer()
	{
		this.networkedComponent = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.FromSelf);
		this.client = new CachedComponent<ZS_ZombieManagerClient>(this, ESourceOfCachedComponent.FromSelf);
	}

	protected override void OnAwake()
	{
		base.OnAwake();

		var zombies = ZS_GlobalList.GetAllZombies();
		// Presizes the scratch list to the number of spawn areas, so filtering in
		// GetRandomPosition does not grow it; Mathf.Max keeps a larger existing capacity.
		this.tempSpawnAreaCollection.Capacity = Mathf.Max(this.tempSpawnAreaCollection.Capacity, ZS_SpawnArea.sSpawnAreas.Count);
		foreach (var zombie in zombies)
		{
			var type = zombie.ZombieType;
			if (type == EZombieType.InvalidZombieType)
			{
				Debug.LogError(string.Format("Zombie of {0} has an invalid type", zombie));
				continue;
			}

			List<ZS_ZombieController> list;
			if (!this.zombiePrefabs.TryGetValue(type, out list))
			{
				list = new List<ZS_ZombieController>();
				this.zombiePrefabs[type] = list;
			}
			list.Add(zombie);
		}

		// Informational only: types without models simply make SpawnZombieFromType return null.
		foreach (var type in EnumHelper<EZombieType>.GetValues())
		{
			if (type != EZombieType.InvalidZombieType && !this.zombiePrefabs.ContainsKey(type))
			{
				Debug.Log(string.Format("Zombie type of {0} has no actual zombie models", type));
			}
		}

		// CurrentUpdate then runs on every network tick, and OnMessage receives the movement
		// batches that CurrentUpdate sends from the other side.
		this.NetworkedComponent.NetworkTickCurrentUpdateRegister(this.CurrentUpdate);
		this.NetworkedComponent.Register<MassZombieMovementMessage>(EInstancedGameMessages.MassZombieMovement, this.OnMessage);
	}
	protected override void OnEnable()
	{
		base.OnEnable();

		// Registered here and removed in OnDisable, so a disabled manager receives no damage or
		// death events.
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDoDamageToZombie>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnZombieDied>(this);
	}
	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDoDamageToZombie>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombieDied>(this);
	}

	/// <summary>
	/// The order is fixed: record the spawn, spawn it on the local client, send it to the others
	/// when messages should be sent, and only then call OnZombieSpawnedPost.
	/// </summary>
	public void OnZombieSpawned(ZS_ZombieController zombie, int baseHealth, int playerCount, float damageModifier, float healthModifier)
	{
		this.zombies.Add(new ZombieSpawn
			{
				zombie = zombie, baseHealth = baseHealth, playerCount = playerCount, damageModifier = damageModifier, healthModifier = healthModifier
			});

		ZS_ZombieManagerClient.Instance.OnZombieSpawned(zombie, baseHealth, playerCount, damageModifier, healthModifier);

		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<ZS_ZombieManagerClient.SpawnZombieMessage>();
			message.Set(zombie.transform.position, zombie.CharacterController.PrefabId, zombie.CharacterController.InstanceID, baseHealth, playerCount, damageModifier, healthModifier);
			this.Client.NetworkBehaviour.SendNetworkMessage(ESendTo.Others, message, true);
		}

		ZS_ZombieManagerClient.Instance.OnZombieSpawnedPost(zombie, baseHealth, playerCount, damageModifier, healthModifier);
	}
	/// <summary>
	/// Starts from every enum value and drops each type that has prefabs. The --i steps back after
	/// a removal so the element shifted into slot i is not skipped. Example: [Invalid, A, B] with A
	/// present removes A at i=1, then rechecks slot 1, which now holds B. Invalid is never a key,
	/// so it is always in the result.
	/// </summary>
	public EZombieType[] GetZombieTypesNotExist()
	{
		var values = new List<EZombieType>(EnumHelper<EZombieType>.GetValues());
		for (int i = 0; i < values.Count; i++)
		{
			var type = values[i];
			if (this.zombiePrefabs.ContainsKey(type))
			{
				values.Remove(type);
				--i;
			}
		}
		return values.ToArray();
	}
	/// <summary>
	/// Returns each type that has at least one prefab, in dictionary order.
	/// </summary>
	public EZombieType[] GetZombieTypesThatExist()
	{
		var values = new List<EZombieType>();
		foreach (var kv in this.zombiePrefabs)
		{
			if (!values.Contains(kv.Key))
			{
				values.Add(kv.Key);
			}
		}
		return values.ToArray();
	}
	/// <summary>
	/// Picks one prefab of the type at random and spawns it through the pool. It assigns a network
	/// identity owned by the host only when the prefab has a valid id; otherwise the zombie is
	/// returned without Setup. Logs and returns null when the type has no prefabs.
	/// </summary>
	public static ZS_ZombieController SpawnZombieFromType(EZombieType type)
	{
		List<ZS_ZombieController> list;
		if (ZS_ZombieManagerServer.Instance.zombiePrefabs.TryGetValue(type, out list))
		{
			var prefab = RandWrapper.Random(list);
			var zombie = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_ZombieController>(prefab);
			var prefabId = ZS_MultiplayerPrefabContainer.GetPrefabID(prefab);
			if (prefabId.IsValid())
			{
				zombie.CharacterController.Setup(prefabId, ZS_InstanceID.GetHostID(), PlayerIdentity.kInvalidPlayerIdentity);
			}
			return zombie;
		}

		Debug.LogError(string.Format("Couldn't find a zombie that matches the given type of '{0}'", type));
		return null;
	}
	/// <summary>
	/// Keeps the areas on the current floor that allow this wave, are enabled and fit the size and
	/// height. With checkForWithin, it also drops any area a player stands in. If that leaves
	/// nothing, it retries once with the player check off; the retry passes false, so recursion
	/// stops there.
	/// </summary>
	public ZS_Vector3 GetRandomPosition(int wave, float height, float maxSpawningArea, float size = 1.0f, bool checkForWithin = true)
	{
		var allAreasCount = ZS_SpawnArea.sSpawnAreas.Count;
		var floor = ZS_GameManagerClient.Instance.LevelFloorIndex;
		this.tempSpawnAreaCollection.Clear();
		for (int j = 0; j < allAreasCount; j++)
		{
			var area = ZS_SpawnArea.sSpawnAreas[j];
			if (area.FloorIndex == floor && area.CanSpawn(wave) && area.Enabled && area.CanFit(size, height))
			{
				var blocked = false;
				if (checkForWithin)
				{
					foreach (var player in ZS_PlayerManagerClient.Instance.Player)
					{
						var position = player.transform.position;
						if (area.IsWithin(position))
						{
							blocked = true;
							break;
						}
					}
					if (blocked)
					{
						continue;
					}
				}

				this.tempSpawnAreaCollection.Add(area);
			}
		}
		if (checkForWithin && this.tempSpawnAreaCollection.Count == 0)
		{
			return this.GetRandomPosition(wave, height, maxSpawningArea, size, false);
		}
		return GetRandomPositon(this.tempSpawnAreaCollection, this.tempSpawnAreaCollection.Count, maxSpawningArea);
	}
	/// <summary>
	/// Picks a random point weighted by each area's Area times WeightMultiplier. When
	/// maxSpawningArea is positive, it first narrows the candidates to the areas nearest living
	/// players. Each cached list's OnEnter is paired with an OnExit on every return path.
	/// </summary>
	public static ZS_Vector3 GetRandomPositon(List<ZS_SpawnArea> areas, int areasCount, float maxSpawningArea)
	{
		var newAreas = default(CachedValue_Lists<ZS_SpawnArea>);

		var didGetNewAreas = false;
		if (maxSpawningArea > 0.0f)
		{
			// Each area starts at float.MaxValue and is lowered to the squared distance to the
			// closest living player; with no living players every value stays MaxValue.
			var areasToDistribution = default(CachedValue_Lists<KeyValuePair<ZS_SpawnArea, float>>);

			areasToDistribution.OnEnter(areasCount);
			for (int i = 0; i < areasCount; i++)
			{
				areasToDistribution.Add(new KeyValuePair<ZS_SpawnArea, float>(areas[i], float.MaxValue));
			}

			foreach (var player in ZS_PlayerManagerClient.Instance.Player)
			{
				if (player == null)
				{
					continue;
				}

				var playerHealth = player.Health;
				if (playerHealth == null || playerHealth.IsDead)
				{
					continue;
				}

				var position = player.transform.position;

				for (int i = 0; i < areasCount; i++)
				{
					var diff = areas[i].transform.position - position;
					var dist = diff.sqrMagnitude;

					var data = areasToDistribution[i];
					if (data.Value > dist)
					{
						areasToDistribution[i] = new KeyValuePair<ZS_SpawnArea, float>(data.Key, dist);
					}
				}
			}
			// Sorts the first areasCount pairs by that distance, using QuickSortGetter as the key.
			QuickSort.Sort(areasToDistribution.List, 0, areasCount - 1, QuickSortGetter.s);

			newAreas.OnEnter();
			didGetNewAreas = true;

			var area = 0.0f;
			var i2 = 0;
			// Accumulates Area in sorted order. The area that would push the total past the limit
			// is still kept, because i2 is incremented before the break. Example: areas 5, 4, 3
			// with a limit of 8 keep the first two (total 9). If everything fits, all areas are
			// kept. Whenever any area exists, at least one remains.
			for ( ; i2 < areasCount; i2++)
			{
				var kv = areasToDistribution[i2];
				var beforeArea = kv.Key.Area;
				var nextArea = area + beforeArea;

				if (nextArea > maxSpawningArea)
				{
					i2++;
					break;
				}
				area = nextArea;
			}
			for (int i = 0; i < i2; i++)
			{
				newAreas.Add(areasToDistribution[i].Key);
			}

			areasToDistribution.OnExit();

			areas = newAreas.List;
			areasCount = i2;
		}

		var totalArea = 0.0f;
		for (int i = 0; i < areasCount; i++)
		{
			var area = areas[i];
			totalArea += area.Area * area.WeightMultiplier;
		}

		// Walks cumulative intervals and returns the first one containing rand. Example: weights 2
		// and 6 give a total of 8; rand 5 misses [0,2] and lands in [2,8]. A rand exactly on a
		// boundary goes to the earlier area.
		var rand = RandWrapper.Random(0.0f, totalArea);
		var area2 = 0.0f;
		for (int i = 0; i < areasCount; i++)
		{
			var spawnArea = areas[i];
			
			var nextArea = area2 + spawnArea.Area * spawnArea.WeightMultiplier;

			if (area2 <= rand && rand <= nextArea)
			{
				var position3 = spawnArea.GetPosition();
				// The position is read before newAreas.OnExit, because areas points at that cached
				// list.
				if (didGetNewAreas)
				{
					newAreas.OnExit();
				}
				return position3;
			}

			area2 = nextArea;
		}

		// Reached only when no interval matched; it falls back to the first area's position, or to
		// zero when there are no areas at all.
		Vector3 position2;
		if (areasCount > 0)
		{
			DebugWrapper.LogException(string.Format("Failed to return a valid position, this shouldn't happen. Info provided, totalArea={0}, areasCount={1}", totalArea, areasCount), DebugWrapper.ErrorSeverity.Recoverable);
			position2 = areas[0].GetPosition().ToUnityVector3();
		}
		else
		{
			DebugWrapper.LogException("Failed to return a valid position, this shouldn't happen", DebugWrapper.ErrorSeverity.Recoverable);
			position2 = ZS_Vector3.zero.ToUnityVector3();
		}

		if (didGetNewAreas)
		{
			newAreas.OnExit();
		}

		return position2;
	}
	/// <summary>
	/// Pays cash and score in proportion to the share of max health removed by this hit, and both
	/// are scaled by the player's cash skill. Example: max health 200, health 150→100 gives 0.25;
	/// with worth 40, multiplier 1 and skill 1.2, cash is 40*1*0.25*1.2 = 12. A null player is
	/// looked up by the invalid identity, but CashAdd still receives null.
	/// </summary>
	void ZS_IOnPlayerDoDamageToZombie.OnPlayerDoDamageToZombie(ZS_ConnectedPlayerObject player, ZS_ZombieController zombie, ZS_Health targetHealth, float damage, float healthFrom, float healthTo, EDamageType damageType, OnHealthChangeInfo info)
	{
		if (zombie.CanBeRewarded && ShouldExecute)
		{
			var type = zombie.ZombieType;
			var wave = ZS_WaveSystemServer.Instance;
			var cashWorth = wave.GetCashWorth(type);
			var scoreWorth = wave.GetScoreWorth(type);

			var player2 = PlayerIdentity.kInvalidPlayerIdentity;
			if (player != null)
			{
				player2 = player.PlayerIdentity;
			}

			var cashModifierFromPlayer = skillIncreaseCashFromZombies.Value(player2);
			var difficulty = ZS_LevelInformationObject.Instance.GetDifficulty();
			var cashMultiplier = difficulty.CashMultiplier;
			var scoreMultiplier = difficulty.ScoreMultiplier;

			var deltaHealth = healthFrom - healthTo;
			var maxHealth = zombie.Health.MaxHealth;
			var percentage = deltaHealth / maxHealth;

			var gameManager = ZS_GameManagerClient.Instance;
			gameManager.CashAdd(player, cashWorth * (cashMultiplier * percentage * cashModifierFromPlayer), info.attackType, info.distribute);
			gameManager.ScoreAdd(player, scoreWorth * (scoreMultiplier * percentage * cashModifierFromPlayer), info.attackType, info.distribute);
		}
	}
	/// <summary>
	/// The authoritative part removes the spawn record, tells peers to remove the zombie when
	/// death.removed, and pays each connected player cash worth times their kill-reward skill.
	/// Example: worth 40 and skill 0.5 give 20. Players whose value is 0 or less get nothing.
	/// </summary>
	void ZS_IOnZombieDied.OnZombieDied(ZS_ZombieController zombie, DeathCircumstance death)
	{
		if (ShouldExecute)
		{
			for (int i = 0; i < zombies.Count; i++)
			{
				if (zombies[i].zombie == zombie)
				{
					zombies.RemoveAt(i);
					break;
				}
			}

			if (death.removed && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<ZS_ZombieManagerClient.RemoveZombieMessage>();
				message.Set(zombie.CharacterController.InstanceID);
				this.Client.NetworkBehaviour.SendNetworkMessage(message, true);
			}

			var cash = ZS_WaveSystemServer.Instance.GetCashWorth(zombie.ZombieType);
			foreach (var connectedPlayer in ZS_GameManagerClient.Instance.GetConnectedPlayers())
			{
				var rewardForKill = skillRewardForZombieKills.Value(connectedPlayer.connectedPlayer.identity);

				if (rewardForKill > 0.0f)
				{
					ZS_GameManagerClient.Instance.CashAdd(connectedPlayer.connectedPlayer.player, cash * rewardForKill, EAttackType.Direct, false);
				}
			}
		}

		// Runs on every peer, regardless of ShouldExecute. It counts stats only when the killer is
		// the current player. A boss kill also counts as an enemy kill.
		if (death.player.IsValid)
		{
			if (death.player.IsCurrent)
			{
				if (zombie.CharacterController.CharacterType == ZS_CharacterControl.ECharacterType.ZombieBoss)
				{
					ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.BossKills, 1);
				}

				ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, 1);

				switch (zombie.ZombieType)
				{
				case EZombieType.ZombieSpecialSpitter:
					ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.SpitterKills, 1);
					break;
				case EZombieType.ZombieSpecialSoupex:
					ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.SoupexKills, 1);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sends this player a spawn message for every recorded zombie, then its initial state. The
	/// message uses the zombie's current position but the stored spawn health and modifiers.
	/// </summary>
	public void SyncGivenPlayer(PlayerIdentity player)
	{
		for (int i = 0; i < this.zombies.Count; i++)
		{
			var data = this.zombies[i];
			var zombie = data.zombie;

			var message = ObjectPoolingSystem.GetInstance<ZS_ZombieManagerClient.SpawnZombieMessage>();
			message.Set(zombie.transform.position, zombie.CharacterController.PrefabId, zombie.CharacterController.InstanceID, data.baseHealth, data.playerCount, data.damageModifier, data.healthModifier);
			this.Client.NetworkBehaviour.SendNetworkMessage(player, message, true);

			zombie.UpdateInitialState(player);
		}
	}

	/// <summary>
	/// Filled through RegisterNetworked and UnregisterNetworked; CurrentUpdate streams the movement
	/// of every entry.
	/// </summary>
	private List<ZS_AIMonoBehaviourZombieManagerNetworked> networkedZombies = new List<ZS_AIMonoBehaviourZombieManagerNetworked>();
	public void RegisterNetworked(ZS_AIMonoBehaviourZombieManagerNetworked networked)
	{
		this.networkedZombies.Add(networked);
	}
	public void UnregisterNetworked(ZS_AIMonoBehaviourZombieManagerNetworked networked)
	{
		this.networkedZombies.Remove(networked);
	}
	/// <summary>
	/// Splits the registered zombies into messages of up to 10 each. Example: 23 zombies send three
	/// messages, covering [0,10), [10,20) and [20,23). Dead zombies are skipped, so a batch can be
	/// short or even empty, and it is still sent as unreliable.
	/// </summary>
	private void CurrentUpdate()
	{
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			var count = this.networkedZombies.Count;
			for (int j = 0; j < count; j += 10)
			{
				var message = ObjectPoolingSystem.GetInstance<MassZombieMovementMessage>();
				// Pooled instances can still hold entries from earlier use, so the list is emptied
				// first.
				message.Clear();

				for (int i = Mathf.Min(j + 10, count), k = j; k < i; k++)
				{
					var networked = this.networkedZombies[k];

					var character = networked.CharacterControl;
					if (character.Health.IsDead)
					{
						continue;
					}

					var transform = networked.transform;
					// Only the horizontal position (x, z) and the yaw are sent; height is not part
					// of the message.
					transform.EnsureWorldSpaceIsLocalSpace();
					var position = transform.localPosition;

					message.Add(character.InstanceID, new ZS_Vector2(position.x, position.z), transform.localEulerAngles.y, character.GetMovementAnimationValues());
				}

				this.NetworkedComponent.SendNetworkMessage(message, true, EMessageReliability.Unreliable);
			}
		}
	}
	/// <summary>
	/// Applies each entry to the object with that instance id. It skips ids with no object and logs
	/// objects that lack the networked zombie behaviour.
	/// </summary>
	public void OnMessage(MassZombieMovementMessage message)
	{
		var subMessages = message.subMessages;
		foreach (var subMessage in subMessages)
		{
			var go = ZS_NetworkComponentContainer.GetNetworkedObject(subMessage.InstanceID);
			if (go == null)
			{
				continue;
			}

			var networkedMonoBehaviour = go.GetComponent<ZS_AIMonoBehaviourZombieManagerNetworked>();
			if (networkedMonoBehaviour == null)
			{
				DebugWrapper.LogException("The given object does not contain a behaviour called ZS_AIMonoBehaviourZombieManagerNetworked, " + go.GetFullName(), DebugWrapper.ErrorSeverity.Recoverable);
				continue;
			}

			networkedMonoBehaviour.OnMessageZombieMovement(subMessage.Position, subMessage.Rotation, subMessage.AnimationVector);
		}

	}

	private class QuickSortGetter : QuickSort.ValueGetter<KeyValuePair<ZS_SpawnArea, float>>
	{
		/// <summary>
		/// Shared stateless instance; the sort key is the stored squared distance.
		/// </summary>
		public static QuickSortGetter s = new QuickSortGetter();

		public override float GetValue(KeyValuePair<ZS_SpawnArea, float> obj)
		{
			return obj.Value;
		}
	}
	public class MassZombieMovementMessage : InstancedGameMessage
	{
		/// <summary>
		/// Capacity 255 matches the count limit enforced in OnParse.
		/// </summary>
		public List<SubMessage> subMessages = new List<SubMessage>(255);

		public MassZombieMovementMessage() : base(EInstancedGameMessages.MassZombieMovement) { }

		public void Clear()
		{
			this.subMessages.Clear();
		}
		public void Add(ZS_InstanceID instanceID, ZS_Vector2 position, float rotation, ZS_Vector2 animationVector)
		{
			this.subMessages.Add(SubMessage.GetSubMessage(instanceID, position, rotation, animationVector));
		}


		/// <summary>
		/// The same method writes and reads. When writing, the count is capped at 255 and only that
		/// many entries go out. When reading, a count outside 0..255 is treated as 0, so the
		/// message becomes empty.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			var count = 0;
			if (parser.IsWriting)
			{
				count = this.subMessages.Count;
				if (count > 255)
				{
					DebugWrapper.LogException(string.Format("We are trying to sync {0} zombies, this isn't right", count), DebugWrapper.ErrorSeverity.Recoverable);
					count = 255;
				}
			}
			parser.Serialize(ref count, "count");

			if (parser.IsReading)
			{
				this.subMessages.Clear();

				if (count < 0 || count > 255)
				{
					DebugWrapper.LogException(string.Format("Received a zombie movement message with {0} entries, expected at most 255", count), DebugWrapper.ErrorSeverity.Recoverable);
					count = 0;
				}
				
				for (int i = 0; i < count; i++)
				{
					// Entries are created with GetSubMessage first, so each compressed field
					// carries its range before parsing into it.
					this.subMessages.Add(SubMessage.GetSubMessage());
				}
				for (int i = 0; i < count; i++)
				{
					var subMessage = this.subMessages[i];
					subMessage.Parse(parser);
					// SubMessage is a struct and the list indexer returns a copy, so the parsed
					// copy must be stored back. The write path below only reads the copy, so it
					// needs no store.
					this.subMessages[i] = subMessage;
				}
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					this.subMessages[i].Parse(parser);
				}
			}
		}
		/// <summary>
		/// Fields are parsed in a fixed order, and both peers must use the same order for a message
		/// to read back correctly.
		/// </summary>
		public struct SubMessage
		{
			public ZS_InstanceID InstanceID;
			private CompressedVector2 position;
			private CompressedFloatRanged rotation;

			private const float kMin = -1.0f;
			private const float kMax = 1.0f;

			private CompressedFloatRanged animationX;
			private CompressedFloatRanged animationY;

			public ZS_Vector2 Position { get { return this.position.v; } set { this.position.v = value; } }
			public float Rotation { get { return this.rotation.Value; } set { this.rotation.Value = value; } }
			public ZS_Vector2 AnimationVector { get { return new ZS_Vector2(this.animationX.Value, this.animationY.Value); } set
				{
					// Animation values are clamped to the compressed range [-1, 1], so (1.5, -0.2)
					// is sent as (1, -0.2).
					this.animationX.Value = Mathf.Clamp(value.x, kMin, kMax);
					this.animationY.Value = Mathf.Clamp(value.y, kMin, kMax); } }
			public void Set(ZS_InstanceID instanceID, ZS_Vector2 position, float rotation, ZS_Vector2 animationVector)
			{
				this.InstanceID = instanceID;
				this.Position = position;
				// Rotation is wrapped into 0..360, the range the rotation field is compressed
				// over.
				rotation = ZS_Utilities.WrapNumber(rotation, 0.0f, 360.0f);
				this.Rotation = rotation;
				this.AnimationVector = animationVector;
			}
			public void Parse(IMessageInterface parser)
			{
				this.InstanceID.Parse(parser);
				this.position.Parse(parser);
				this.rotation.Parse(parser, "Rotation");
				this.animationX.Parse(parser, "AnimationX");
				this.animationY.Parse(parser, "AnimationY");
			}

			public static SubMessage GetSubMessage()
			{
				return new SubMessage
				{
					position = new CompressedVector2(2),
					rotation = new CompressedFloatRanged(1, 0.0f, 360.0f),
					animationX = new CompressedFloatRanged(1, kMin, kMax),
					animationY = new CompressedFloatRanged(1, kMin, kMax)
				};
			}
			public static SubMessage GetSubMessage(ZS_InstanceID instanceID, ZS_Vector2 position, float rotation, ZS_Vector2 animationVector)
			{
				var message = GetSubMessage();
				message.Set(instanceID, position, rotation, animationVector);
				return message;
			}
		}
	}
	/// <summary>
	/// Keeps the spawn parameters so that SyncGivenPlayer can resend the same spawn message later.
	/// </summary>
	private struct ZombieSpawn
	{
		public ZS_ZombieController zombie;
		public int baseHealth;
		public int playerCount;
		public float damageModifier;
		public float healthModifier;
	}
}
