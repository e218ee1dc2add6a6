/*
 * Runs the wave cycle on the host or offline: a build countdown that ready players speed up, a
 * wave that releases zombies at a paced rate and spawns them under a global cap, and a wave end
 * once no zombies remain, which pays every connected player a cash reward. Each frame, Update
 * either advances the countdown or moves zombies from the pending list spawna into the ready list
 * spawnb, spawning at most one zombie per frame. State changes go through SetWaveStatus, which
 * rebuilds the spawn list when the build phase begins. Property setters mirror wave numbers and
 * counts to the ZS_WaveSystemClient on the same object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable CommentTypo
// ReSharper disable InconsistentNaming
// ReSharper disable FieldCanBeMadeReadOnly.Global
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable IdentifierTypo

public class ZS_WaveSystemServer : Singleton<ZS_WaveSystemServer>, ZS_IOnZombieDied
{
	[SerializeField, HideInInspector] private CachedComponent<ZS_NetworkedMonoBehaviour> networkedComponent;
	[SerializeField, HideInInspector] private CachedComponent<ZS_WaveSystemClient> client;

	/// <summary>
	/// Zombies counted against maxZombieCount; raised on each spawn and lowered by each zombie
	/// death.
	/// </summary>
	int zombiesSpawned;
	bool waveInProgress;
	/// <summary>
	/// Set once the countdown is inside the final threshold or all players are ready; after that,
	/// the speed is no longer recomputed from the ready count.
	/// </summary>
	bool waveProgressFinal;

	const float kWaveStartThreashHold = 5f; // Seconds
	[SerializeField]
	private float delayToNewWave = 5f;	
	private float waveProgressSpeed = 1f;
	/// <summary>
	/// Countdown speed multipliers indexed by the number of ready players; entry 0 is restored
	/// whenever a wave ends.
	/// </summary>
	[SerializeField] private float[] readySpeedWhenReady = null;
	/// <summary>
	/// Remaining countdown in speed-scaled units; NextWaveIn divides it by the current speed to get
	/// seconds.
	/// </summary>
	private float nextWaveProgress;

	int nextWave = 1;
	int currentWave;
	int totalZombieCount = 0;
	bool hasGameStarted = false;

	private EWaveState currentWaveState;
	private List<EZombieType> zombieTypeList;

	[Serializable]
	public struct CustomWave
	{
		private bool vt;
		public bool IsCustom { readonly get { return vt; } set { vt = value; } }
		public List<ToSpawn> toSpawnList;
		public class ToSpawn
		{
			public List<KeyValuePair<EZombieType, int>> zombies;
			public List<ZS_SpawnArea> spawnAreas;
		}
	}

	/// <summary>
	/// spawnb holds zombies released and waiting to spawn, and spawna holds those generated for the
	/// wave but not yet released; with a spawnCount of 0, everything goes straight to spawnb.
	/// </summary>
	private List<EZombieType> spawnb = new List<EZombieType>();
	private List<EZombieType> spawna = new List<EZombieType>();
	
	/// <summary>
	/// Per-type overrides supplied by the wave filters; they are cleared on each rebuild and
	/// checked before the level's defaults.
	/// </summary>
	private List<KeyValuePair<EZombieType, ZS_Score>> scoreWorthOverrides = new List<KeyValuePair<EZombieType, ZS_Score>>();
	private List<KeyValuePair<EZombieType, ZS_ResourceCash>> cashWorthOverrides = new List<KeyValuePair<EZombieType, ZS_ResourceCash>>();

	private CustomWave customWaveInfo;

	/// <summary>
	/// Ensures the level is told only once which zombie types the zombie manager reports as not
	/// existing.
	/// </summary>
	bool restrictedZombieTypesApplied;

	[SerializeField] private DatabaseValueFloat waveRewardStarting;
	[SerializeField] private DatabaseValueFloat waveRewardPerWave;

	public ZS_WaveSystemServer()
	{
		networkedComponent = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.Self, true, true, false, false);
		client = new CachedComponent<ZS_WaveSystemClient>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	private ZS_NetworkedMonoBehaviour NetworkedComponent { get { return networkedComponent.GetComponent; } }
	
	private ZS_WaveSystemClient Client { get { return client.GetComponent; } }

	private float NextWaveProgress
	{
		get { return nextWaveProgress; }
		set
		{
			// Every write also pushes the remaining seconds to the client, so the countdown
			// display follows each change.
			nextWaveProgress = value;
			Client.SetNextIn(NextWaveIn);
		}
	}
	/// <summary>
	/// Example: a progress of 6 at speed 2 gives 3 seconds.
	/// </summary>
	public float NextWaveIn { get { return NextWaveProgress / waveProgressSpeed; } }

	public int CurrentWave
	{
		get { return currentWave; }
		private set { Client.SetCurrentWave(currentWave = value); }
	}

	public int NextWave
	{
		get { return nextWave; }
		private set { Client.SetNextWave(nextWave = value); }
	}

	public int TotalZombieCount
	{
		get { return totalZombieCount; }
		private set { Client.SetTotalZombieCount(totalZombieCount = value); }
	}

	private static bool IsConnected { get { return PlatformIntegrationBase.Matchmaking.IsConnected; } }
	private static bool IsHost { get { return PlatformIntegrationBase.Matchmaking.AreWeHost; } }
	/// <summary>
	/// True offline or when we are host, so clients of a hosted match leave wave logic to the host.
	/// </summary>
	private static bool ShouldExecute { get { return !IsConnected || IsHost; } }

	public bool IsCustomWave { get { return customWaveInfo.IsCustom; } }
	/// <summary>
	/// Requires a custom wave to have been added, since toSpawnList is null otherwise.
	/// </summary>
	public CustomWave.ToSpawn[] CustomWaveSpawn { get { return customWaveInfo.toSpawnList.ToArray(); } }

	/// <summary>
	/// Shared scratch list that UpdateZombieSpawnList refills with the allowed types for one spawn
	/// entry.
	/// </summary>
	static List<EZombieType> sZombieList = new List<EZombieType>();
	protected override void OnAwake()
	{
		base.OnAwake();
	}

#region UnityStuff
	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnZombieDied>(this);

		NextWaveProgress = delayToNewWave;

		// Builds a list of every zombie type and hands it to ZS_MusicPlayer.RandomizeList;
		// UpdateZombieSpawnList later moves each picked type to the end, away from the front
		// positions that RandomAdd favours.
		zombieTypeList = new List<EZombieType>();
		foreach (var value in EnumHelper<EZombieType>.GetValues())
		{
			zombieTypeList.Add(value);
		}
		ZS_MusicPlayer.RandomizeList(zombieTypeList);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombieDied>(this);
	}

	protected void Update()
	{
		var gameManager = SingletonBase<ZS_GameManagerClient>.Instance;
		if (gameManager == null)
		{
			Debug.LogError("Game manager is null", this);
			return;
		}

		if (!gameManager.IsGameStarted)
			return;

		if (!ShouldExecute)
			return;

		if (SingletonBase<ZS_ServerManagment>.Instance == null)
		{
			return;
		}

		if (Time.timeScale <= 0f)
			return; // No need to check this during a pause

		switch (currentWaveState)
		{
			case EWaveState.BuildPhase:
			case EWaveState.StartingWavePhase:
				// Inside the threshold the countdown is final: the speed freezes and changes to
				// ready status no longer matter.
				if (!waveProgressFinal && NextWaveIn < kWaveStartThreashHold)
					waveProgressFinal = true;

				if (!waveProgressFinal)
				{
					var playerCount = SingletonBase<ZS_PlayerManagerClient>.Instance.PlayerCount;
					var playerReadyCount = SingletonBase<ZS_GameManagerClient>.Instance.PlayerReadyCount;

					// When everyone is ready, the countdown jumps to exactly the threshold, 5
					// seconds at the current speed; with no players, this never triggers.
					if (playerCount != 0 && playerCount == playerReadyCount)
					{
						waveProgressFinal = true;
						NextWaveProgress = kWaveStartThreashHold * waveProgressSpeed;
					}
					else
					{
						// Otherwise the speed comes from the table by ready count, e.g. 1 of 3
						// players ready uses readySpeedWhenReady[1].
						waveProgressSpeed = readySpeedWhenReady[playerReadyCount];
					}
				}

				// The countdown pauses while floors are changing.
				if (!SingletonBase<ZS_GameManagerClient>.Instance.IsChangingFloors)
					NextWaveProgress -= Time.deltaTime * waveProgressSpeed;

				// At zero, the progress is clamped and the wave starts; the state check below then
				// switches to WavePhase because waveInProgress is set.
				if (NextWaveProgress <= 0f)
				{
					NextWaveProgress = 0f;
					RequestNewWave();
				}
				break;
			case EWaveState.WavePhase:
				if (spawna.Count > 0)
				{
					// multiplier counts whole spawnDelay periods since the last release, so a long
					// gap releases several batches at once, e.g. a delay of 2 with 5 seconds
					// elapsed releases 2 batches of spawnCount.
					int multiplier = Mathf.FloorToInt((Time.time - lastSpawnUpdate) / spawnDelay);

					if (multiplier >= 1)
					{
						int toMove = Mathf.Min(spawna.Count, spawnCount * multiplier);
						for (int i = 0; i < toMove; ++i)
						{
							spawnb.Add(spawna[0]);
							spawna.RemoveAt(0);
						}

						// Advancing by whole periods, not to Time.time, carries the leftover
						// fraction into the next release.
						lastSpawnUpdate += spawnDelay * multiplier;
					}
				}

				if (!CanSpawnZombie())
					break;

				// Custom waves spawn from toSpawnList and ignore spawnb.
				if (customWaveInfo.IsCustom)
				{
					if (customWaveInfo.toSpawnList == null || customWaveInfo.toSpawnList.Count <= 0)
						break;

					SpawnZombie();
					break;
				}

				if (spawnb.Count > 0)
					SpawnZombie();

				break;
		}

		// The state is recomputed every frame, so a transition such as entering the countdown
		// threshold calls SetWaveStatus on the frame it happens.
		var newWaveState = CurrentWaveState();
		if (newWaveState != currentWaveState)
			SetWaveStatus(newWaveState);
	}

	/// <summary>
	/// Release pacing for the current wave from the filters: spawnCount zombies every spawnDelay
	/// seconds, with lastSpawnUpdate as the time the last batch was due.
	/// </summary>
	private float lastSpawnUpdate;
	private int spawnCount;
	private float spawnDelay;

	public bool CanSpawnZombie(int additionalCount = 0)
	{
		// additionalCount checks for room before extra spawns, e.g. 3 spawned with a cap of 5 and
		// 2 additional gives false.
		return (zombiesSpawned + additionalCount < CommonGameSettings<ZS_GameSettings>.Instance.maxZombieCount);
	}

	public void AddZombieCount(int count)
	{
		TotalZombieCount += count;
	}
#endregion

	/// <summary>
	/// Entering a spawning-related state caches the connected player count used to scale zombies
	/// and backdates lastSpawnUpdate by one delay, so the first batch is released on the next
	/// Update. Entering the build phase rebuilds the next wave's spawn list. Each call also resets
	/// the money-spent-in-wave stat to 0.
	/// </summary>
	private void SetWaveStatus(EWaveState waveStatus)
	{
		switch (waveStatus)
		{
			case EWaveState.StartOfTheGame:
			case EWaveState.StartingWavePhase:
			case EWaveState.WavePhase:
				cachedPlayerCount = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayerCount();
				ZS_ServerManagment.UpdateServerWaveInfo(CurrentWave);
				
				if (spawnCount != 0)
					lastSpawnUpdate = Time.time - spawnDelay;

				break;
			case EWaveState.BuildPhase:
				UpdateZombieSpawnList();
				break;
			default:
				throw new NotImplementedException(waveStatus.ToString());
		}

		currentWaveState = waveStatus;
		Client.SetWaveStatus(waveStatus);

		ZS_GlobalStatsManager.SetStat(ZS_GlobalStatsManager.EStat.MoneySpendInWave, 0);
	}

	public void ClearCustom()
	{
		// Drops the custom wave data and re-applies the current state, which rebuilds the
		// generated list during the build phase.
		customWaveInfo.IsCustom = false;
		customWaveInfo.toSpawnList = null;

		SetWaveStatus(CurrentWaveState());
	}

	/// <summary>
	/// Each call appends one spawn group, and SpawnZombie consumes the groups in order. The pairs
	/// are copied into a new list, and a null spawnList leaves the group without areas, so
	/// positions come from the zombie manager.
	/// </summary>
	public void AddCustomWave(List<KeyValuePair<EZombieType, int>> zombieList, List<ZS_SpawnArea> spawnList)
	{
		// Initialise
		customWaveInfo.IsCustom = true;
		if (customWaveInfo.toSpawnList == null)
			customWaveInfo.toSpawnList = new List<CustomWave.ToSpawn>();

		var toAdd = new CustomWave.ToSpawn
		{
			zombies = new List<KeyValuePair<EZombieType, int>>(zombieList.Count),
			spawnAreas = new List<ZS_SpawnArea>()
		};
		toAdd.zombies.AddRange(zombieList);

		// Fill custom wave
		if (spawnList != null)
		{
			toAdd.spawnAreas.AddRange(spawnList);
		}

		customWaveInfo.toSpawnList.Add(toAdd);

		// Update wave
		SetWaveStatus(CurrentWaveState());
	}

	public void SetGameStarted()
	{
		// Runs the death handler with no zombie, so counts stay as they are; if none are counted
		// or alive, the first wave end fires, marking the game started and entering the build
		// phase.
		OnZombieDied(null, new DeathCircumstance(false, null, PlayerIdentity.kInvalidPlayerIdentity));
	}

	public void ZombieSpawnedExternal(ZS_ZombieController zombie, float damageModifier = 1.0f, float healthModifier = 1.0f, bool canBeRewarded = true, int baseHealth = 0)
	{
		// Uses the current wave and the player count cached at the last state change.
		ZombieSpawnedExternal(zombie, CurrentWave, cachedPlayerCount, damageModifier, healthModifier, canBeRewarded, baseHealth);
	}

	/// <summary>
	/// Zombies spawned by other systems count toward the cap and the total just like wave zombies;
	/// a baseHealth of 0 means it is derived from the given wave.
	/// </summary>
	public void ZombieSpawnedExternal
		(ZS_ZombieController zombie, int wave, int playerCount, float damageModifier, float healthModifier, bool canBeRewarded = true, int baseHealth = 0)
	{
		// Cancel the clear out timer for the zombie manager (So that if a zombie is still intended to be spawned it doesn't get cleared out of existence)
		SingletonBase<ZS_ZombieManagerClient>.Instance.CancelClearZombie();

		if (baseHealth == 0)
			baseHealth = ZS_WaveSystemClient.GetBaseZombieHealth(wave);
		ZombieSpawned(zombie, baseHealth, playerCount, damageModifier, healthModifier);
		zombie.CanBeRewarded = canBeRewarded;
		zombiesSpawned++;
		TotalZombieCount++;
	}

	public ZS_Score GetScoreWorth(EZombieType type)
	{
		// The first override for the type wins, and the level's value is used when there is none.
		foreach (var specialMode in scoreWorthOverrides)
		{
			if (specialMode.Key == type)
			{
				return specialMode.Value;
			}
		}

		return SingletonBase<ZS_LevelInformationObject>.Instance.GetScoreWorth(type);
	}

	public ZS_ResourceCash GetCashWorth(EZombieType type)
	{
		foreach (var specialMode in cashWorthOverrides)
		{
			if (specialMode.Key == type)
			{
				return specialMode.Value;
			}
		}

		return SingletonBase<ZS_LevelInformationObject>.Instance.GetCashWorth(type);
	}

	private void ZombieSpawned(ZS_ZombieController zombie, int baseHealth, int playerCount, float damageModifier, float healthModifier)
	{
		Client.OnZombieSpawned(zombie, baseHealth, playerCount, damageModifier, healthModifier);
	}

	private void SpawnZombie()
	{
		// Counted against the cap first; the matching decrement comes from OnZombieDied.
		zombiesSpawned++;

		var spawnWave = CurrentWave;

		UnityUtilities.LightAssert(SingletonBase<ZS_LevelInformationObject>.Instance != null, "ZS_LevelInformationObject.Instance != null");
		var difficulty = SingletonBase<ZS_LevelInformationObject>.Instance.GetDifficulty();

		var health = ZS_WaveSystemClient.GetBaseZombieHealth( CurrentWave - 1); // Currently what it should be
		UnityUtilities.LightAssert(SingletonBase<ZS_ServerManagment>.Instance != null, "ZS_ServerManagment.Instance != null");

		if (customWaveInfo.IsCustom)
		{
			UnityUtilities.LightAssert(customWaveInfo.toSpawnList != null, "customWaveInfo.toSpawnList != null");
			var toSpawn = customWaveInfo.toSpawnList[0];

			UnityUtilities.LightAssert(toSpawn.zombies != null, "toSpawn.zombies != null");
			// Picks a random entry from the first group and lowers its remaining count by one,
			// e.g. a pair of type A and 2 becomes type A and 1. An entry is removed at zero, and
			// the group is removed once it is empty.
			var zombieListing = RandWrapper.RandomExclusive(0, toSpawn.zombies.Count);
			var zombie = toSpawn.zombies[zombieListing];
			zombie = new KeyValuePair<EZombieType, int>(zombie.Key, zombie.Value - 1);
			var spawnedZombie = ZS_ZombieManagerServer.SpawnZombieFromType(zombie.Key);

			UnityUtilities.LightAssert(spawnedZombie != null, "enemy != null");

			if (zombie.Value == 0)
				toSpawn.zombies.RemoveAt(zombieListing);
			else
				toSpawn.zombies[zombieListing] = zombie;

			if (toSpawn.zombies.Count == 0)
				customWaveInfo.toSpawnList.RemoveAt(0);

			ZS_Vector3 pos = ZS_Vector3.zero;
			// The group's spawn areas take precedence; otherwise the zombie manager picks a
			// position for the wave.
			if (toSpawn.spawnAreas != null && toSpawn.spawnAreas.Count > 0)
			{
				pos = ZS_ZombieManagerServer.GetRandomPositon(toSpawn.spawnAreas, toSpawn.spawnAreas.Count, maxSpawningArea);
			}
			else
			{
				UnityUtilities.LightAssert(SingletonBase<ZS_ZombieManagerClient>.Instance != null, "ZS_ZombieManager.Instance != null");
				pos = SingletonBase<ZS_ZombieManagerServer>.Instance.GetRandomPosition( spawnWave, spawnedZombie.CharacterController.CharacterHeight, maxSpawningArea);
			}

			spawnedZombie.transform.position = pos;

			ZombieSpawned(spawnedZombie, health, cachedPlayerCount, difficulty.DamageModifier, difficulty.HealthModifier);
		}
		else
		{
			// Generated waves spawn from the front of spawnb.
			var enemyType = spawnb[0];
			spawnb.RemoveAt(0);
			var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(enemyType);

			if (zombie != null)
			{
				UnityUtilities.LightAssert(SingletonBase<ZS_ZombieManagerServer>.Instance != null, "ZS_ZombieManager.Instance != null");

				ZS_Vector3 randPos = SingletonBase<ZS_ZombieManagerServer>.Instance.GetRandomPosition( spawnWave, zombie.CharacterController.CharacterHeight, maxSpawningArea);
				zombie.transform.position = randPos;

				ZombieSpawned(zombie, health, cachedPlayerCount, difficulty.DamageModifier, difficulty.HealthModifier);
			}
			else
			{
				DebugWrapper.LogError(string.Format("There should no case of no zombie types, that should have already been dealt with, failed to spawn {0}", enemyType));
			}
		}
	}

	private void StartWave()
	{
		waveInProgress = true;
	}

	public ZS_WaveInformation.Wave GetWaveInformation(int wave)
	{
		return SingletonBase<ZS_LevelInformationObject>.Instance.GetWaveInformation(wave - 1, SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayerCount());
	}

	[SerializeField] private ZS_WaveZombieFilter[] zombieFilters;
	[SerializeField] private float maxSpawningArea;
	
	private int cachedPlayerCount;

	/// <summary>
	/// Builds the spawn list for NextWave. For custom waves, it only totals the remaining counts.
	/// Otherwise, each wave entry picks amount zombies from its allowed types, and the filters may
	/// change the list and supply pacing and overrides. The list then goes to
	/// ZS_MusicPlayer.RandomizeList, and TotalZombieCount takes its size.
	/// </summary>
	private void UpdateZombieSpawnList()
	{
		if (!restrictedZombieTypesApplied)
		{
			restrictedZombieTypesApplied = true;
			var restricted = SingletonBase<ZS_ZombieManagerServer>.Instance.GetZombieTypesNotExist();
			SingletonBase<ZS_LevelInformationObject>.Instance.RestrictZombieTypes(restricted);
		}
		
		var additionalInfo = new ZS_WaveZombieFilter.AdditionalInfo();

		spawnb.Clear();
		spawna.Clear();

		cashWorthOverrides.Clear();
		scoreWorthOverrides.Clear();

		if (customWaveInfo.IsCustom)
		{
			int count = 0;
			foreach (var s in customWaveInfo.toSpawnList)
				foreach (var z in s.zombies)
					count += z.Value;

			TotalZombieCount = count;
		}
		else
		{
			var waveInformation = GetWaveInformation(NextWave);

			int totalNewSpawnListSize = 0;

			foreach (var toSpawn in waveInformation.toSpawn)
			{
				totalNewSpawnListSize += toSpawn.amount;
			}

			// Reserves capacity up front so adding totalNewSpawnListSize entries does not
			// reallocate.
			if (spawna.Capacity < totalNewSpawnListSize)
			{
				spawna.Capacity = totalNewSpawnListSize * 2;
			}

			foreach (var toSpawn in waveInformation.toSpawn)
			{
				sZombieList.Clear();

				// Keeps the allowed types in zombieTypeList order, so types near its front are
				// favoured by RandomAdd.
				foreach (var zombie1 in zombieTypeList)
				{
					foreach (var zombie2 in toSpawn.types)
					{
						if (zombie1 == zombie2)
						{
							sZombieList.Add(zombie1);
							break;
						}
					}
				}

				for (int i = 0; i < toSpawn.amount; ++i)
				{
					var item = RandomAdd(10.0f, sZombieList, spawna);
					// Moving the picked type to the end of zombieTypeList lowers its chance in
					// later entries and waves.
					zombieTypeList.Remove(item);
					zombieTypeList.Add(item);
				}

				sZombieList.Clear();
			}

			for (var i = 0; i < zombieFilters.Length; ++i)
			{
				// Filters run in order, and the first one that returns true stops the chain.
				if (zombieFilters[i].Process(NextWave, spawna, ref additionalInfo))
				{
					break;
				}
			}
			
			ZS_MusicPlayer.RandomizeList(spawna);

			TotalZombieCount = spawna.Count;
		}

		spawnCount = additionalInfo.spawnCount;
		spawnDelay = additionalInfo.spawnDelay;
		if (additionalInfo.scoreWorthOverrides != null)
			scoreWorthOverrides.AddRange(additionalInfo.scoreWorthOverrides);
		if (additionalInfo.cashWorthOverrides != null)
			cashWorthOverrides.AddRange(additionalInfo.cashWorthOverrides);

		// With pacing, zombies stay in spawna and are released in batches; with a spawnCount of 0,
		// all of them are ready at once.
		if (spawnCount != 0)
		{
			if (spawna.Count > spawnb.Capacity)
				spawnb.Capacity = spawna.Count;
		}
		else
		{
			spawnb.AddRange(spawna);
			spawna.Clear();
		}

		Client.SetWaveBeginAudioCollection(additionalInfo.playOnWaveBegin);
	}

	/// <summary>
	/// Raising a uniform draw to pow skews picks toward index 0, e.g. 0.9 to the power 10 is about
	/// 0.35, before ApplyPercentage maps it over the list's index range, and a value of 1 or more
	/// maps to the last index. The chosen item is appended to outList and rotated to the end of
	/// valueList.
	/// </summary>
	private static T RandomAdd<T>(float pow, List<T> valueList, List<T> outList)
	{
		float choice = Mathf.Pow(RandWrapper.Random(0f, 1f), pow);

		int min = 0;
		int max = valueList.Count;
		int spawnChoice;
		
		if (choice >= 1f)
		{
			spawnChoice = max - 1;
		}
		else
		{
			spawnChoice = Mathf.FloorToInt(UnityUtilities.ApplyPercentage(choice, min, max));
		}

		var item = valueList[spawnChoice];
		outList.Add(item);
		valueList.RemoveAt(spawnChoice);
		valueList.Add(item);
		return item;
	}

	private static void RandomAdd<T>(int count, float pow, List<T> valueList, List<T> outList)
	{
		for (int i = 0; i < count; ++i)
			RandomAdd(pow, valueList, outList);
	}

	/// <summary>
	/// Advances both wave numbers, which the setters send to the client; the next Update sees
	/// waveInProgress and switches to WavePhase.
	/// </summary>
	private void GenerateNewWave()
	{
		waveInProgress = true;
		CurrentWave = NextWave;
		NextWave = NextWave + 1;

		StartWave();
	}

	/// <summary>
	/// Clears the custom flag before SetWaveStatus, so the build-phase rebuild produces a generated
	/// list for the new NextWave. Then restarts the countdown at the base speed and pays each
	/// connected player the reward for the wave just finished.
	/// </summary>
	private void WaveEnded()
	{
		Client.OnWaveEnd();

		customWaveInfo.IsCustom = false;

		waveInProgress = false;
		SetWaveStatus(EWaveState.BuildPhase);
		NextWaveProgress = delayToNewWave;
		waveProgressSpeed = readySpeedWhenReady[0];
		waveProgressFinal = false;
		float cashPerPlayer = CashRewardForWave(CurrentWave);

		var serverManager = SingletonBase<ZS_ServerManagment>.Instance;
		var gameManagerClient = SingletonBase<ZS_GameManagerClient>.Instance;
		if (serverManager != null && gameManagerClient != null && cashPerPlayer > 0.0f)
		{
			foreach (var player in serverManager.GetConnectedPlayers())
			{
				gameManagerClient.CashAdd(player.player, (ZS_ResourceCash)cashPerPlayer, EAttackType.Direct, false);
			}
		}
	}


	public float CashRewardForWave(int wave)
	{
		// Linear reward, e.g. a starting value of 100 and 10 per wave pays 130 after wave 3.
		return waveRewardStarting + waveRewardPerWave * wave;
	}
	
	public void RequestNewWave()
	{
		GenerateNewWave();
	}

	public void OnZombieDied(ZS_ZombieController zombie, DeathCircumstance death)
	{
		if (!ShouldExecute)
			return;

		if (zombie != null)
		{
			zombiesSpawned--;
			TotalZombieCount--;
		}

		// When the tracked total reaches zero, it is resynced from the zombie manager's alive
		// count, and the wave ends only if that count is zero too.
		if (TotalZombieCount <= 0)
		{
			TotalZombieCount = SingletonBase<ZS_ZombieManagerClient>.Instance.ZombieAliveCount;
		}
		
		if (TotalZombieCount <= 0)
		{
			if (!hasGameStarted)
			{
				hasGameStarted = true;
			}

			WaveEnded();
		}
	}

	/// <summary>
	/// Order matters: before the first wave end, everything is StartOfTheGame, and an active wave
	/// takes precedence over the countdown states.
	/// </summary>
	public EWaveState CurrentWaveState()
	{
		if (!hasGameStarted)
			return EWaveState.StartOfTheGame;

		if (waveInProgress)
			return EWaveState.WavePhase;

		if (NextWaveIn <= kWaveStartThreashHold)
			return EWaveState.StartingWavePhase;

		return EWaveState.BuildPhase;
	}

	public void SetNextWave(int wave)
	{
		NextWave = wave;
		SetWaveStatus(CurrentWaveState());
	}

	public void SyncGivenPlayer(PlayerIdentity player)
	{
		Client.SyncGivenPlayer(player);
	}
}
