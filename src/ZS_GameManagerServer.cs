/*
 * Applies cash, score, ready state, kill counts, XP, death counts and floor changes locally. When
 * this machine is host and messages should be sent, it also broadcasts them to the other players
 * as pooled network messages. OnAwake binds each message type to an OnMessage overload, which
 * feeds the received value back through the same override, so host and clients share one path and
 * only the host re-broadcasts. Buffered cash and score changes are merged per player and flushed
 * once per network tick. Score gains of the local player accrue XP that is committed to the skill
 * container at build phase, game over or game finish.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ZS_GameManagerServer : ZS_GameManagerClient, ZS_IOnGameOver, ZS_IOnGameFinished
{
	/// <summary>
	/// Dictionary key for buffered changes, one entry per player identity.
	/// </summary>
	public struct BufferedOnValueChangeKey : System.IEquatable<BufferedOnValueChangeKey>
	{
		public PlayerIdentity player;

		public BufferedOnValueChangeKey(PlayerIdentity player)
		{
			this.player = player;
		}

		/// <summary>
		/// Implemented explicitly, but Dictionary's default comparer still uses it because the
		/// struct implements IEquatable. Two keys are equal exactly when their players compare
		/// equal with ==.
		/// </summary>
		bool System.IEquatable<BufferedOnValueChangeKey>.Equals(BufferedOnValueChangeKey other)
		{
			return player == other.player;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Adds a constant offset to the player's hash, so equal players always produce
				// equal key hashes.
				return 17 * 23 + player.GetHashCode();
			}
		}
	}

	public struct BufferedOnValueChangeValue
	{
		public float valueBefore;
		public float valueAfter;

		public BufferedOnValueChangeValue(float valueBefore, float valueAfter)
		{
			this.valueBefore = valueBefore;
			this.valueAfter = valueAfter;
		}

		/// <summary>
		/// Merges two consecutive changes by keeping the first before value and the last after
		/// value. For example, 100→120 followed by 120→150 becomes 100→150. The order matters: lhs
		/// must be the earlier change.
		/// </summary>
		public static BufferedOnValueChangeValue operator +(BufferedOnValueChangeValue lhs, BufferedOnValueChangeValue rhs)
		{
			return new BufferedOnValueChangeValue(lhs.valueBefore, rhs.valueAfter);
		}
	}

	public struct OnValueChangedStruct
	{
		public PlayerIdentity Player;
		public float Before;
		public float After;
		
		public void Set(PlayerIdentity player, 
							  float before,
							  float after)
		{
			Player = player;
			Before = before;
			After = after;
		}
		
		/// <summary>
		/// Player, Before, After is the fixed wire order for every single and buffered value
		/// message.
		/// </summary>
		public void Parse(IMessageInterface parser)
		{
			Player.Parse(parser);
			parser.Serialize(ref Before, nameof(Before));
			parser.Serialize(ref After, nameof(After));
		}
	}

	public class OnValueChangedBufferedMessage : InstancedGameMessage
	{
		/// <summary>
		/// Number of entries on the wire. Set makes it equal to the buffer size before writing, and
		/// the write loop relies on it matching subMessages.Count.
		/// </summary>
		private int count;
		public List<OnValueChangedStruct> subMessages = new List<OnValueChangedStruct>();

		public OnValueChangedBufferedMessage(EInstancedGameMessages message) : base(message) {}
		/// <summary>
		/// Empties the list but keeps its capacity, growing it only when the incoming count exceeds
		/// it, so reused pooled messages avoid reallocating.
		/// </summary>
		private void ClearList(int count)
		{
			subMessages.Clear();
			
			if (subMessages.Capacity < count)
				subMessages.Capacity = count;
		}
		
		/// <summary>
		/// The assignment inside the call stores buffer.Count in count before the list is refilled.
		/// Entries follow the dictionary's enumeration order, and the structs are copies, so the
		/// caller may clear the buffer afterwards.
		/// </summary>
		public void Set(Dictionary<BufferedOnValueChangeKey, BufferedOnValueChangeValue> buffer)
		{
			ClearList(count = buffer.Count);
			foreach (var kvp in buffer)
			{
				var data = new OnValueChangedStruct();
				data.Set(kvp.Key.player,
						 kvp.Value.valueBefore,
						 kvp.Value.valueAfter);
				subMessages.Add(data);
			}
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			
			parser.Serialize(ref count, nameof(count));

			// When reading, a negative count from the wire is treated as zero, and the list is
			// rebuilt from scratch.
			if (parser.IsReading)
			{
				if (count < 0)
					count = 0;

				// Grow the list only as entries are actually read from the message
				subMessages.Clear();
				for (int i = 0; i < count; i++)
				{
					var readMessage = new OnValueChangedStruct();
					readMessage.Parse(parser);
					subMessages.Add(readMessage);
				}
				return;
			}
			
			// Each element is a struct, so it is copied out, parsed and written back to keep the
			// list in step with whatever the parser does through its ref fields.
			for (int i = 0; i < count; i++)
			{
				var subMessage = subMessages[i];
				subMessage.Parse(parser);
				subMessages[i] = subMessage;
			}
		}
	}
	
	/// <summary>
	/// Holds a single player's cash change as an OnValueChangedStruct and exposes it read-only. Set
	/// is the only way to fill it.
	/// </summary>
	public class OnCashChangedMessage : InstancedGameMessage
	{
		private OnValueChangedStruct value;

		public PlayerIdentity Player
		{
			get { return value.Player; }
		}

		public float CashBefore
		{
			get { return value.Before; }
		}
		
		public float CashAfter
		{
			get { return value.After; }
		}

		public OnCashChangedMessage() : base(EInstancedGameMessages.GameManager_OnCashChanged)
		{
		}

		public void Set(PlayerIdentity player, 
							  float cashBefore,
							  float cashAfter)
		{
			value.Set(player, cashBefore, cashAfter);
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			value.Parse(parser);
		}
	}

	public class OnCashChangedBufferedMessage : OnValueChangedBufferedMessage
	{
		public OnCashChangedBufferedMessage() : base(EInstancedGameMessages.GameManager_OnCashChangedBuffered) {}
	}
	
	public class OnScoreChangedBufferedMessage : OnValueChangedBufferedMessage
	{
		public OnScoreChangedBufferedMessage() : base(EInstancedGameMessages.GameManager_OnScoreChangedBuffered) {}
	}
	
	public class OnScoreChangedMessage : InstancedGameMessage
	{
		private OnValueChangedStruct value;

		public PlayerIdentity Player
		{
			get { return value.Player; }
		}

		public float ScoreBefore
		{
			get { return value.Before; }
		}
		
		public float ScoreAfter
		{
			get { return value.After; }
		}

		public OnScoreChangedMessage() : base(EInstancedGameMessages.GameManager_OnScoreChanged)
		{
		}

		public void Set(PlayerIdentity player, 
							  float scoreBefore,
							  float scoreAfter)
		{
			value.Set(player, scoreBefore, scoreAfter);
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			value.Parse(parser);
		}
	}
	
	/// <summary>
	/// Base XP per point of score gained; multiplied by externalXpMultiplier in OnScoreChanged.
	/// </summary>
	[UnityEngine.SerializeField]
	private DatabaseValueFloatNew databaseXpMultiplier;
	
	/// <summary>
	/// Second factor applied to XP from score, as described by the comment in OnScoreChanged.
	/// </summary>
	[UnityEngine.SerializeField]
	private DatabaseValueFloat externalXpMultiplier;

	/// <summary>
	/// Set by XPGainedTotal when the local player's XP changes, and consumed by the next Update,
	/// which broadcasts the new total once.
	/// </summary>
	private bool xpDirty;
	
	/// <summary>
	/// XP earned since the last commit, kept in an Encrypted.Float32 and reached through xpToGain.
	/// </summary>
	private Encrypted.Float32 _xpToGain = new Encrypted.Float32(0);
	
	/// <summary>
	/// Every write creates a new Encrypted.Float32, so += goes through a get and then a fresh set.
	/// AddXP resets the value to 0 only after a successful save.
	/// </summary>
	private float xpToGain
	{
		set { _xpToGain = new Encrypted.Float32(value); }
		get { return _xpToGain; }
	}
	
	/// <summary>
	/// Per-player cash changes with the Buffered attack type, merged with the + operator and
	/// flushed each network tick.
	/// </summary>
	private readonly Dictionary<BufferedOnValueChangeKey, BufferedOnValueChangeValue> bufferedCashChange = new Dictionary<BufferedOnValueChangeKey, BufferedOnValueChangeValue>();
	/// <summary>
	/// Same as bufferedCashChange, for score.
	/// </summary>
	private readonly Dictionary<BufferedOnValueChangeKey, BufferedOnValueChangeValue> bufferedScoreChange = new Dictionary<BufferedOnValueChangeKey, BufferedOnValueChangeValue>();

	#region Init
	/// <summary>
	/// Each Register call picks the OnMessage overload whose parameter matches the message type.
	/// Without a registration, that message type would never reach its handler.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();
		
		var networkInstance = NetworkedBehaviour;

		networkInstance.Register<OnCashChangedMessage>(EInstancedGameMessages.GameManager_OnCashChanged, OnMessage);
		networkInstance.Register<OnCashChangedBufferedMessage>(EInstancedGameMessages.GameManager_OnCashChangedBuffered, OnMessage);
		networkInstance.Register<OnScoreChangedMessage>(EInstancedGameMessages.GameManager_OnScoreChanged, OnMessage);
		networkInstance.Register<OnScoreChangedBufferedMessage>(EInstancedGameMessages.GameManager_OnScoreChangedBuffered, OnMessage);
		networkInstance.Register<OnToggleReadyMessage>(EInstancedGameMessages.GameManager_OnToggleReady, OnMessage);
		networkInstance.Register<ZombieKilledStatChangedMessage>(EInstancedGameMessages.GameManager_ZombieKilledStatChanged, OnMessage);
		networkInstance.Register<XPChangedMessage>(EInstancedGameMessages.GameManager_XPChanged, OnMessage);
		networkInstance.Register<DeathCountChangedMessage>(EInstancedGameMessages.GameManager_DeathCountChanged, OnMessage);
		networkInstance.Register<OnChangeFloorIndexMessage>(EInstancedGameMessages.GameManager_OnChangeFloorIndex, OnMessage);
		networkInstance.Register<OnChangeFloorIndexFinishedMessage>(EInstancedGameMessages.GameManager_OnChangeFloorIndexFinished, OnMessage);

		// NetworkTickUpdate flushes the buffered cash and score changes on each tick.
		networkInstance.NetworkTickUpdateRegister(NetworkTickUpdate);
	}

	/// <summary>
	/// Paired with OnDisable, so game over and game finished callbacks reach this object only while
	/// it is enabled.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameOver>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameFinished>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameOver>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameFinished>(this);
	}

	protected override void Update()
	{
		base.Update();

		// The flag is cleared before any checks. If messages should not be sent or the local
		// player is not found, this XP update is dropped rather than retried.
		if (xpDirty)
		{
			xpDirty = false;

			var matchmakingInstance = PlatformIntegrationBase.Matchmaking;
			if (matchmakingInstance.ShouldSendMessages)
			{
				var playerIdentity = matchmakingInstance.CurrentPlayerIdentity;
				var xpChanged = GetConnectedPlayer(playerIdentity);
				if (xpChanged != null)
				{
					var message = ObjectPoolingSystem.GetInstance<XPChangedMessage>();
					{
						message.Set(playerIdentity,
									xpChanged.xp);
					}
					// Sends the local player's full XP total, so receivers can overwrite their
					// stored value directly.
					NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
														  message,
														  true);
				}
			}
		}
	}
	#endregion

	#region Updates
	protected override void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
		base.OnWaveStatusChanged(currentWave, nextWave, previousWaveStatus, waveStatus);

		// XP earned during a wave is committed when the build phase starts.
		if (waveStatus == EWaveState.BuildPhase)
		{
			AddXP();
		}
	}
	
	/// <summary>
	/// Commits the accrued XP to the skill container of the local player ID and saves it. Every
	/// early return leaves xpToGain unchanged, so a later call (build phase, game over, game
	/// finish) can still commit it.
	/// </summary>
	private void AddXP()
	{
		if (xpToGain <= 0f)
			return;
		
		if (SingletonBase<ZS_ServerManagment>.Instance == null)
		{
			DebugWrapper.LogException("There is no server instance");
			return;
		}
		
		if (PlatformIntegration.Instance == null)
		{
			DebugWrapper.LogException("There is platform integration instance");
			return;
		}
		
		var container = SingletonBase<ZS_ServerManagment>.Instance.GetSkillContainer(PlatformIntegration.Instance.GetPlayerID(), true);
		if (container == null)
		{
			DebugWrapper.LogException("There is no valid container");
			return;
		}
		
		if (container.Container == null)
		{
			DebugWrapper.LogException("The provided container has no internal container, wtf");
			return;
		}
		
		container.Container.XPGained(container.ClassID, xpToGain);
		
		container.Container.Save();

		// Reset only after XPGained and Save, so a failed lookup never loses accrued XP.
		xpToGain = 0f;
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Game over also commits pending XP, covering a match that ends before the next build phase.
	/// </summary>
	void ZS_IOnGameOver.OnGameOver(ZS_Vector3 position)
	{
		AddXP();
	}

	void ZS_IOnGameFinished.OnGameFinished()
	{
		AddXP();
	}
	#endregion

	#region Cash
	/// <summary>
	/// Sends one batched message per non-empty buffer to everyone except this machine. Both buffers
	/// are cleared even when messages should not be sent, so changes made then are discarded rather
	/// than held for later.
	/// </summary>
	private void NetworkTickUpdate()
	{
		if (bufferedCashChange.Count > 0)
		{
			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var bufferedMessage = ObjectPoolingSystem.GetInstance<OnCashChangedBufferedMessage>();
				{
					// Set copies the dictionary into the message's list, which is why clearing the
					// dictionary right after sending is fine.
					bufferedMessage.Set(bufferedCashChange);
				}
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													  bufferedMessage,
													  true);
			}

			bufferedCashChange.Clear();
		}
		
		if (bufferedScoreChange.Count > 0)
		{
			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var bufferedMessage = ObjectPoolingSystem.GetInstance<OnScoreChangedBufferedMessage>();
				{
					bufferedMessage.Set(bufferedScoreChange);
				}
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													  bufferedMessage,
													  true);
			}

			bufferedScoreChange.Clear();
		}
	}
	
	/// <summary>
	/// Resolves the identity through ZS_ServerManagment, then through the client singleton, and
	/// applies the change with the default Direct attack type. The override re-broadcasts only when
	/// matchmaking.AreWeHostAndShouldSendMessages holds.
	/// </summary>
	private void OnMessage(OnCashChangedMessage message)
	{
		var player = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(message.Player);
		if (player != null)
		{
			var connectedPlayer = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(player.player);
			if (connectedPlayer != null)
			{
				OnCashChanged(connectedPlayer,
							  new ZS_ResourceCash(message.CashBefore),
							  new ZS_ResourceCash(message.CashAfter));
			}
			else
			{
				DebugWrapper.LogException("Failed to find the right player", DebugWrapper.ErrorSeverity.Low);
			}
		}
		else
		{
			DebugWrapper.LogException("Failed to find the right connected player", DebugWrapper.ErrorSeverity.Low);
		}
	}
	
	private void OnMessage(OnScoreChangedMessage message)
	{
		var player = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(message.Player);
		if (player != null)
		{
			var connectedPlayer = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(player.player);
			if (connectedPlayer != null)
			{
				OnScoreChanged(connectedPlayer,
							   new ZS_Score(message.ScoreBefore),
							   new ZS_Score(message.ScoreAfter));
			}
			else
			{
				DebugWrapper.LogException("Failed to find the right player", DebugWrapper.ErrorSeverity.Low);
			}
		}
		else
		{
			DebugWrapper.LogException("Failed to find the right connected player", DebugWrapper.ErrorSeverity.Low);
		}
	}

	public override void CashAdd(ZS_ConnectedPlayerObject player, ZS_ResourceCash cash, EAttackType attackType = EAttackType.Direct, bool distribute = false)
	{
		// Only allow this on the host, as clients cannot handle money usage / distribution
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
			base.CashAdd(player, cash, attackType, distribute);
		else
			DebugWrapper.LogException("Only host should be trying to do this");
	}

	/// <summary>
	/// Outside the host this returns false, just as a removal that failed.
	/// </summary>
	public override bool CashRemove(ZS_ConnectedPlayerObject player, ZS_ResourceCash cash, EAttackType attackType = EAttackType.Direct)
	{
		// Only allow this on the host, as clients cannot handle money usage / distribution
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
			return base.CashRemove(player, cash, attackType);

		DebugWrapper.LogException("Only host should be trying to do this");
		return false;
	}

	/// <summary>
	/// The base always receives Direct. The attackType argument only decides how the change is
	/// sent: Direct sends a message at once, Buffered merges into bufferedCashChange, and any other
	/// value sends nothing.
	/// </summary>
	protected override void OnCashChanged(ConnectedPlayer player, ZS_ResourceCash before, ZS_ResourceCash after, EAttackType attackType = EAttackType.Direct)
	{
		base.OnCashChanged(player, before, after, EAttackType.Direct);
		
		var matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.AreWeHostAndShouldSendMessages)
		{
			switch (attackType)
			{
				case EAttackType.Direct:
					var message = ObjectPoolingSystem.GetInstance<OnCashChangedMessage>();
					{
						message.Set(player.connectedPlayer.identity,
									before,
									after);
					}
					NetworkedBehaviour.SendNetworkMessage(message,
														  true);
					break;
				case EAttackType.Buffered:
				{
					var key = new BufferedOnValueChangeKey(player.connectedPlayer.identity);
					var value = new BufferedOnValueChangeValue(before, after);
					
					// Merging keeps the earliest before and the latest after for the player within
					// one tick.
					if (bufferedCashChange.TryGetValue(key, out var current))
						bufferedCashChange[key] = current + value;
					else
						bufferedCashChange[key] = value;

					break;
				}
			}
		}
		
		// Only a drop in the local player's cash counts as spending. The drop is floored, so 100
		// to 62.5 adds 37, while a drop under 1 (10 to 9.5) adds nothing.
		if (player.IsCurrent && before > after)
		{
			var amount = Mathf.FloorToInt((before - after).Value);
			if (amount > 0)
			{
				ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.MoneySpend, amount);
				ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.MoneySpendInWave, amount);
			}
		}
	}
	
	/// <summary>
	/// Each entry carries the merged before and after for one player, applied as a single change.
	/// </summary>
	private void OnMessage(OnCashChangedBufferedMessage message)
	{
		foreach (var subMessage in message.subMessages)
		{
			var player = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(subMessage.Player);
			if (player != null)
			{
				var connectedPlayer = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(player.player);
				if (connectedPlayer != null)
				{
					OnCashChanged(connectedPlayer,
								  new ZS_ResourceCash(subMessage.Before),
								  new ZS_ResourceCash(subMessage.After));
				}
				else
				{
					DebugWrapper.LogException("Failed to find the right player", DebugWrapper.ErrorSeverity.Low);
				}
			}
			else
			{
				DebugWrapper.LogException("Failed to find the right connected player", DebugWrapper.ErrorSeverity.Low);
			}
		}
	}
	#endregion

	#region Score
	public override void ScoreAdd(ZS_ConnectedPlayerObject player, ZS_Score score, EAttackType attackType = EAttackType.Direct, bool distribute = false)
	{
		// Only allow this on the host, as clients cannot handle score usage / distribution
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
			base.ScoreAdd(player, score, attackType, distribute);
		else
			DebugWrapper.LogException("Only host should be trying to do this");
	}

	public override void ScoreRemove(ZS_ConnectedPlayerObject player, ZS_Score score, EAttackType attackType = EAttackType.Direct)
	{
		// Only allow this on the host, as clients cannot handle score usage / distribution
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
			base.ScoreRemove(player, score, attackType);
		else
			DebugWrapper.LogException("Only host should be trying to do this");
	}
	
	/// <summary>
	/// Sends one player a snapshot of every connected player. Cash and score go as changes from 0
	/// to the current value, followed by the kill count, XP and death count. Ready state is sent
	/// only when true, so not-ready players leave the receiver's state as it was. Floor state
	/// follows only once the game has started.
	/// </summary>
	public void SyncGivenPlayer(PlayerIdentity player)
	{
		var networkMessage = NetworkedBehaviour;

		foreach (var otherConnectedPlayer in connectedPlayers)
		{
			// Send this player onto the given player
			otherConnectedPlayer.connectedPlayer.player.SyncPlayer(player);

			// Send the cash change onto the given player
			var cashChanged = ObjectPoolingSystem.GetInstance<OnCashChangedMessage>();
			{
				cashChanged.Set(otherConnectedPlayer.connectedPlayer.identity,
								0,
								otherConnectedPlayer.cash.Value);
			}
			networkMessage.SendNetworkMessage(player,
											  cashChanged,
											  true);

			// Send the score change onto the given player
			var scoreChanged = ObjectPoolingSystem.GetInstance<OnScoreChangedMessage>();
			{
				scoreChanged.Set(otherConnectedPlayer.connectedPlayer.identity,
								 0,
								 otherConnectedPlayer.score.Value);
			}
			networkMessage.SendNetworkMessage(player,
											  scoreChanged,
											  true);

			var statsChanged = ObjectPoolingSystem.GetInstance<ZombieKilledStatChangedMessage>();
			{
				statsChanged.Set(otherConnectedPlayer.connectedPlayer.identity,
								 otherConnectedPlayer.killCount);
			}
			networkMessage.SendNetworkMessage(player,
											  statsChanged,
											  true);

			var xpChanged = ObjectPoolingSystem.GetInstance<XPChangedMessage>();
			{
				xpChanged.Set(otherConnectedPlayer.connectedPlayer.identity,
							  otherConnectedPlayer.xp);
			}
			networkMessage.SendNetworkMessage(player,
											  xpChanged,
											  true);

			var deathsChanged = ObjectPoolingSystem.GetInstance<DeathCountChangedMessage>();
			{
				deathsChanged.Set(otherConnectedPlayer.connectedPlayer.identity,
								  otherConnectedPlayer.deaths);
			}
			networkMessage.SendNetworkMessage(player,
											  deathsChanged,
											  true);
			
			// Update the other players ready state
			if (otherConnectedPlayer.ready)
			{
				var readyChange = ObjectPoolingSystem.GetInstance<OnToggleReadyMessage>();
				{
					readyChange.Set(otherConnectedPlayer.connectedPlayer.identity,
									otherConnectedPlayer.ready);
				}
				networkMessage.SendNetworkMessage(player,
												  readyChange,
												  true);
			}
		}
		
		// Now for floors
		if (!IsGameStarted)
			return;
		
		// Changing to the current floor and then finishing it puts the receiver on that floor. The
		// change must come first, because the receiver finishes using its own floor index.
		if (LevelFloorIndex != 0)
		{
			var message = ObjectPoolingSystem.GetInstance<OnChangeFloorIndexMessage>();
			{
				message.Set(LevelFloorIndex);
			}
			networkMessage.SendNetworkMessage(player, 
											  message,
											  true);
			
			var finishMessage = ObjectPoolingSystem.GetInstance<OnChangeFloorIndexFinishedMessage>();
			{
				finishMessage.Set(LevelFloorIndex);
			}
			networkMessage.SendNetworkMessage(player, 
											  finishMessage,
											  true);
		}
		
		// A pending move to another floor is sent as a change without a finish. For example, Level
		// 2 and Next 3 send change(2), finish(2), change(3).
		if (NextFloorIndex != LevelFloorIndex)
		{
			var message = ObjectPoolingSystem.GetInstance<OnChangeFloorIndexMessage>();
			{
				message.Set(NextFloorIndex);
			}
			networkMessage.SendNetworkMessage(player, 
											  message,
											  true);
		}
		
		// Resync any players who are dead
		if (SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWaveState == EWaveState.BuildPhase)
			SpawnDeadPlayersDelayed(1f);
	}
	
	/// <summary>
	/// Mirrors OnCashChanged: base with Direct, then an immediate or buffered broadcast from the
	/// host. Clients apply host score messages through this same method, so each machine accrues XP
	/// here only for its own player.
	/// </summary>
	protected override void OnScoreChanged(ConnectedPlayer player, ZS_Score before, ZS_Score after, EAttackType attackType = EAttackType.Direct)
	{
		base.OnScoreChanged(player, before, after, EAttackType.Direct);
		
		var matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.ShouldSendMessages && matchmaking.AreWeHost)
		{
			switch (attackType)
			{
				case EAttackType.Direct:
					var message = ObjectPoolingSystem.GetInstance<OnScoreChangedMessage>();
					{
						message.Set(player.connectedPlayer.identity,
									before,
									after);
					}
					NetworkedBehaviour.SendNetworkMessage(message,
														  true);
					break;
				case EAttackType.Buffered:
				{
					var key = new BufferedOnValueChangeKey(player.connectedPlayer.identity);
					var value = new BufferedOnValueChangeValue(before, after);
					
					if (bufferedScoreChange.TryGetValue(key, out var current))
						bufferedScoreChange[key] = current + value;
					else
						bufferedScoreChange[key] = value;

					break;
				}
			}
		}
		
		// Update the xp gained
		if (player != null && player.connectedPlayer.identity.IsCurrent)
		{
			// Only increases give XP. For example, 50 to 80 with multipliers 2 and 1.5 gives 30 ×
			// 2 × 1.5 = 90.
			var subtractedValue = (after - before);
			if (subtractedValue.Value > 0)
			{
				var originalXP = (float)databaseXpMultiplier;

				var gainedXp = subtractedValue.Value * originalXP;
				
				// Grab the external xp multiplier; for things like events / xp gain events
				gainedXp *= (float) externalXpMultiplier;
				
				// The gain is both queued for the skill container commit and added to the player's
				// live XP total.
				xpToGain += gainedXp;
				XPGained(player, gainedXp);
			}
		}
	}

	/// <summary>
	/// Converts a gain into a new total and routes it through XPGainedTotal, so every XP change
	/// takes one path.
	/// </summary>
	protected void XPGained(ConnectedPlayer player, float added)
	{
		if (player == null)
			return;

		XPGainedTotal(player, player.xp + added);
	}

	/// <summary>
	/// Sets the absolute total. Only the local player's change raises xpDirty, so Update broadcasts
	/// just this machine's own XP.
	/// </summary>
	protected void XPGainedTotal(ConnectedPlayer player, float total)
	{
		if (player == null)
			return;

		player.xp = total;

		if (player.IsCurrent)
			xpDirty = true;

		// Call the xp changed function
		if (GlobalCallbackSystem.IOnXPChanged.ShouldCall())
			ZS_IOnXPChangedHelper.Call(player.connectedPlayer.identity, player.xp);
	}
	
	private void OnMessage(OnScoreChangedBufferedMessage message)
	{
		foreach (var subMessage in message.subMessages)
		{
			var player = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(subMessage.Player);
			if (player != null)
			{
				var connectedPlayer = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(player.player);
				if (connectedPlayer != null)
				{
					OnScoreChanged(connectedPlayer,
								  new ZS_Score(subMessage.Before),
								  new ZS_Score(subMessage.After));
				}
				else
				{
					DebugWrapper.LogException("Failed to find the right player", DebugWrapper.ErrorSeverity.Low);
				}
			}
			else
			{
				DebugWrapper.LogException("Failed to find the right connected player", DebugWrapper.ErrorSeverity.Low);
			}
		}
	}
	#endregion

	#region Ready
	/// <summary>
	/// The host applies the toggle directly. A client only asks the host for the negated current
	/// state and changes nothing locally, so it learns the result from the host's broadcast.
	/// </summary>
	public override void ToggleReady(ZS_ConnectedPlayerObject playerObject)
	{
		// The host can handle their own messages
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
			base.ToggleReady(playerObject);
			return;
		}

		// Send a message to the host
		var connectedPlayer = GetConnectedPlayer(playerObject.PlayerIdentity);
		
		var message = ObjectPoolingSystem.GetInstance<OnToggleReadyMessage>();
		{
			message.Set(playerObject.PlayerIdentity, !connectedPlayer.ready);
		}
		NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host,
											  message,
											  true);
	}
	
	/// <summary>
	/// Runs on the host for client requests and on clients for host broadcasts. On the host,
	/// OnToggleReady then re-broadcasts to all except itself, which includes the requesting client.
	/// </summary>
	private void OnMessage(OnToggleReadyMessage message)
	{
		var connectedPlayer = GetConnectedPlayer(message.Player);
		if (connectedPlayer == null)
		{
			Debug.LogWarning("Couldn't find a player");
			return;
		}
		
		OnToggleReady(connectedPlayer, message.IsReady);
	}
	
	protected override void OnToggleReady(ConnectedPlayer connectedPlayer, bool ready)
	{
		// Call any base functions
		base.OnToggleReady(connectedPlayer, ready);

		// Send a message to everyone else (except ourself)
		var platform = PlatformIntegrationBase.Matchmaking;
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages && platform.AreWeHost)
		{
			var message = ObjectPoolingSystem.GetInstance<OnToggleReadyMessage>();
			{
				message.Set(connectedPlayer.connectedPlayer.identity, ready);
			}
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													message,
													true);
		}
	}

	/// <summary>
	/// Each player goes through OnToggleReady with false, so the host broadcasts every reset.
	/// </summary>
	protected override void UnreadyAllPlayers()
	{
		base.UnreadyAllPlayers();
		
		// We need to sync all the players, to the other players
		foreach (var player in connectedPlayers)
			OnToggleReady(player, false);
	}
	#endregion

	#region Zombies Killed
	protected override void ZombieKilledChange(ConnectedPlayer player, int before, int after)
	{
		base.ZombieKilledChange(player, before, after);

		// Send a message to the rest of the players
		var platform = PlatformIntegrationBase.Matchmaking;
		// Sends the absolute after count, which receivers apply as the new total.
		if (platform.AreWeHost && platform.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<ZombieKilledStatChangedMessage>();
			{
				message.Set(player.connectedPlayer.identity,
							after);
			}
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													message,
													true);
		}
	}

	public void OnMessage(ZombieKilledStatChangedMessage message)
	{
		var player = GetConnectedPlayer(message.Player);
		if (player == null)
			return;

		// The before value is this machine's own count, so base logic sees the change relative to
		// local state.
		ZombieKilledChange(player, player.killCount, message.KilledCount);
	}
	#endregion

	#region XP
	public void OnMessage(XPChangedMessage message)
	{
		var player = GetConnectedPlayer(message.Player);
		if (player == null)
			return;

		// Applies the sender's total as-is.
		XPGainedTotal(player, message.XP);
	}
	#endregion

	#region Death Count
	protected override void OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
	{
		base.OnPlayerDied(player, damageType);

		var matchmaking = PlatformIntegrationBase.Matchmaking;
		// Only the host counts deaths. Clients get the total from DeathCountChangedMessage.
		if (!matchmaking.AreWeHost)
			return;

		if (player == null)
			return;

		var owner = player.CharacterControl.Owner;
		var connected = GetConnectedPlayer(owner);
		if (connected == null)
			return;
			
		// Incremented locally first, so the broadcast below carries the new total.
		UpdateDeathCount(connected, connected.deaths + 1);

		if (!matchmaking.ShouldSendMessages)
			return;

		var message = ObjectPoolingSystem.GetInstance<DeathCountChangedMessage>();
		{
			message.Set(connected.connectedPlayer.identity, 
						connected.deaths);
		}

		NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
												 message,
												 true);
	}

	/// <summary>
	/// Shared by the host's death handling and the message handler, so the death count callback
	/// fires on every machine.
	/// </summary>
	void UpdateDeathCount(ConnectedPlayer connected, int count)
	{
		connected.deaths = count;

		if (GlobalCallbackSystem.IOnDeathCountChanged.ShouldCall())
			ZS_IOnDeathCountChangedHelper.Call(connected.connectedPlayer.identity, count);
	}

	public void OnMessage(DeathCountChangedMessage message)
	{
		var connected = GetConnectedPlayer(message.Player);
		if (connected == null)
			return;

		UpdateDeathCount(connected, message.Deaths);
	}
	#endregion

	#region Floors
	/// <summary>
	/// Clients reach this through OnMessage as well, but they do not re-broadcast because they are
	/// not host.
	/// </summary>
	public override void ChangeFloorIndex(int floor)
	{
		base.ChangeFloorIndex(floor);

		var matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.AreWeHost && matchmaking.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<OnChangeFloorIndexMessage>();
			{
				message.Set(floor);
			}
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													message,
													true);
		}
	}

	private void OnMessage(OnChangeFloorIndexMessage message)
	{
		ChangeFloorIndex(message.Floor);
	}
	
	public override void ChangeFloorIndexFinished()
	{
		base.ChangeFloorIndexFinished();

		var matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.AreWeHost && matchmaking.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<OnChangeFloorIndexFinishedMessage>();
			{
				// Sends LevelFloorIndex as read after the base call.
				message.Set(LevelFloorIndex);
			}
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AllExceptSelf,
													message,
													true);
		}
	}

	/// <summary>
	/// The payload floor is ignored; the finish uses this machine's own floor state.
	/// </summary>
	private void OnMessage(OnChangeFloorIndexFinishedMessage message)
	{
		ChangeFloorIndexFinished();
	}
	#endregion
}
