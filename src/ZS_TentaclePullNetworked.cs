/*
 * Keeps a pulling tentacle in step across a networked match by letting one peer drive it and
 * having every other peer replay what that peer does. The online host picks the player nearest the
 * tentacle as its controller, but only while nothing is held, and broadcasts that choice. The
 * controlling peer, or any peer in an offline game, runs the base tentacle logic and sends each
 * action to all peers: cancel, grab, attack start, pulled player and position updates. Receiving
 * peers call the matching On* methods and ease the pull distance toward each received target over
 * a short window in Update. The handlers registered in Awake and the shared fields
 * controllingPlayer, lastUpdate, nextUpdate, the two pull distances, nextPosition and
 * updateByPercentage connect the sending and receiving sides.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_TentaclePullNetworked : ZS_TentaclePull, ZS_IOnPlayerConnectionChanged
{
	public ZS_NetworkedMonoBehaviour NetworkedBehaviour => networkedBehaviour.GetComponent;

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;

	private PlayerIdentity controllingPlayer;
	private float lastUpdate;
	private float nextUpdate;
	private float lastPullDistance;
	private float nextPullDistance;
	protected bool updateByPercentage;
	private Vector3 nextPosition;

	public ZS_TentaclePullNetworked()
	{
		// Built in the constructor so the lookup of the networked component on this same object
		// exists before Awake reads NetworkedBehaviour.
		networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	protected override void Awake()
	{
		base.Awake();

		var networked = NetworkedBehaviour;

		// Each message id is tied to the OnMessage overload whose parameter type matches, so one
		// name serves all seven handlers.
		networked.Register<CancelMessage>(EInstancedGameMessages.Tentacle_Cancel, OnMessage);
		networked.Register<PlayerGrabbedMessage>(EInstancedGameMessages.Tentacle_PlayerGrabbed, OnMessage);
		networked.Register<StartAttackingMessage>(EInstancedGameMessages.Tentacle_StartAttacking, OnMessage);
		networked.Register<UpdateTentaclePercMessage>(EInstancedGameMessages.Tentacle_UpdateTentaclePositionPerc, OnMessage);
		networked.Register<UpdateTentacleDistanceMessage>(EInstancedGameMessages.Tentacle_UpdateTentaclePositionDistance, OnMessage);
		networked.Register<UpdateControllingPlayerMessage>(EInstancedGameMessages.Tentacle_UpdateControllingPlayer, OnMessage);
		networked.Register<SetPulledPlayerMessage>(EInstancedGameMessages.Tentacle_SetPulledPlayer, OnMessage);
	}

	protected void OnEnable()
	{
		// A re-enabled tentacle drops any previous controller; the host's Update elects one again
		// and broadcasts it.
		controllingPlayer = PlayerIdentity.kInvalidPlayerIdentity;

		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerConnectionChanged>.Register(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerConnectionChanged>.Unregister(this);
	}

	protected override void Update()
	{
		var match = PlatformIntegrationBase.Matchmaking;

		// Only the online host elects a controller, and only while the tentacle holds no pull
		// target and no disabled player, so control cannot move during a pull.
		if (match.IsConnected && match.IsOnline && match.AreWeHost)
		{
			if (PullTarget == null && DisabledPlayer == null)
			{
				var closest = ZS_PlayerManagerClient.GetClosestPlayer(transform.position);
				// With no player nearby the controller becomes the invalid identity.
				var player = closest ? closest.CharacterControl.Owner : PlayerIdentity.kInvalidPlayerIdentity;

				// The broadcast goes out only when the nearest player changes, not every frame.
				if (controllingPlayer != player)
				{
					controllingPlayer = player;
					UpdateController();
				}
			}
		}

		// The controlling peer runs the real simulation; every other peer only interpolates toward
		// the last received update, and does nothing while no target is held.
		if (IsControlling())
		{
			base.Update();
		}
		else if (PullTarget || DisabledPlayer)
		{
			// The fraction of the window from lastUpdate to nextUpdate that has passed. For
			// example, with a window from 10.0 to 10.2 and Time.time 10.1 this gives 0.5, and
			// Mathf.Lerp clamps t, so the distance holds at nextPullDistance once the window ends.
			var lerpedValue = UnityUtilities.CalculatePercentage(Time.time, lastUpdate, nextUpdate);
			var lerpedPullDistance = Mathf.Lerp(lastPullDistance, nextPullDistance, lerpedValue);

			if (updateByPercentage)
			{
				// Percentage updates aim at the position received in the message, while distance
				// updates follow the pull target's current position and are skipped when only a
				// disabled player is held.
				OnUpdateTentacleByPerc(nextPosition, lerpedPullDistance);
			}
			else if (PullTarget != null)
			{
				OnUpdateTentacleByDistance(PullTarget.transform.position, lerpedPullDistance);
			}
		}
	}

	/// <summary>
	/// True when connected and either offline or the local peer is the elected controller; false
	/// whenever matchmaking reports no connection.
	/// </summary>
	private bool IsControlling()
	{
		var match = PlatformIntegrationBase.Matchmaking;

		if (match.IsConnected)
		{
			if (match.IsOffline || controllingPlayer.IsCurrent)
				return true;
		}

		return false;
	}

	protected override ZS_PlayerControl GetClosestPlayer(Vector3 position)
	{
		var match = PlatformIntegrationBase.Matchmaking;

		if (!match.IsConnected) // no info available, so we can't do this
			return null;

		if (match.IsOffline) // we are not online, so we can always get the closes player for our position 
			return base.GetClosestPlayer(position);

		if (!controllingPlayer.IsCurrent) // we are online, but we are not the one that is controlling the tentacle, so we can't get a player
			return null;

		// we are the controlling player
		if (controllingPlayer.IsHost || controllingPlayer.IsInvalid) // the controlling player is the host
			return base.GetClosestPlayer(position);

		// the controlling player is someone connected
		var player = ZS_GameManagerClient.Instance.GetConnectedPlayer(controllingPlayer);
		// Returns the control of the controlling player's connected record, or null when the game
		// manager has no record for that identity.
		return player?.connectedPlayer.player.control;
	}

	#region CONTROLLER

	/// <summary>
	/// When the current controller's connection changes in any way, the host clears the controller
	/// and broadcasts the invalid identity; Update elects a new one on a later frame if nothing is
	/// held.
	/// </summary>
	void ZS_IOnPlayerConnectionChanged.OnPlayerConnectionChanged(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
	{
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
			if (controllingPlayer == player.connectedPlayer.identity)
			{
				controllingPlayer = PlayerIdentity.kInvalidPlayerIdentity;
				UpdateController();
			}
		}
	}

	private void UpdateController()
	{
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<UpdateControllingPlayerMessage>();
			message.Set(controllingPlayer);
			// Every outgoing message in this class follows the same steps: take a pooled instance,
			// fill it with Set, and send it to all peers.
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
		}
	}

	private void OnMessage(UpdateControllingPlayerMessage message)
	{
		// Replaces the local controller with the host's choice, which is what IsControlling and
		// GetClosestPlayer test.
		controllingPlayer = message.Player;
	}

	#endregion

	#region CANCEL

	protected override void Cancel(float delay)
	{
		// The base cancel runs on every peer that calls this, but only the controller broadcasts
		// it. Receivers call OnCancel rather than Cancel, so a received cancel is not sent again.
		base.Cancel(delay);

		if (IsControlling())
		{
			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<CancelMessage>();
				message.Set(delay);
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
			}
		}
	}

	private void OnMessage(CancelMessage message)
	{
		OnCancel(message.Delay);
	}

	#endregion

	#region PLAYER_GRABBED

	protected override void PlayerGrabbed(ZS_PlayerControl player)
	{
		// Non-controlling peers ignore local grabs entirely and act only on PlayerGrabbedMessage.
		if (IsControlling())
		{
			base.PlayerGrabbed(player);

			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<PlayerGrabbedMessage>();
				// The player travels as its character's instance id, which receivers resolve
				// through ZS_NetworkComponentContainer.
				message.Set(player.CharacterControl.InstanceID);
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
			}
		}
	}

	private void OnMessage(PlayerGrabbedMessage message)
	{
		// An unknown id, or an object without a player control, is logged and the grab is dropped.
		var networkBehaviour = ZS_NetworkComponentContainer.GetNetworkedObject(message.PlayerID);
		if (networkBehaviour == null)
		{
			Debug.LogError("The provided player id does not exist");
			return;
		}

		var player = networkBehaviour.GetComponent<ZS_PlayerControl>();
		if (player == null)
		{
			Debug.LogError("The associated network behaviour does not have a player control component");
			return;
		}

		OnPlayerGrabbed(player);
	}

	#endregion

	#region START_ATTACKING

	protected override void StartAttacking()
	{
		if (IsControlling())
		{
			base.StartAttacking();

			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<StartAttackingMessage>();
				message.Set();
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
			}
		}
	}

	private void OnMessage(StartAttackingMessage message)
	{
		OnStartAttacking();
	}

	#endregion

	#region UPDATE_POSITION

	#region UPDATE_PERCENTAGE

	/// <summary>
	/// Carries the target position plus a pull fraction. The fraction is packed as a ranged float
	/// between 0 and 1.
	/// </summary>
	public class UpdateTentaclePercMessage : InstancedGameMessage
	{
		public ZS_Vector3 Position
		{
			get { return position.v; }
			set { position.v = value; }
		}

		public float Perc
		{
			get { return perc.Value; }
			set { perc.Value = value; }
		}
		CompressedVector3 position = new CompressedVector3(1);
		CompressedFloatRanged perc = new CompressedFloatRanged(1, 0.0f, 1.0f);

		public UpdateTentaclePercMessage() : base(EInstancedGameMessages.Tentacle_UpdateTentaclePositionPerc)
		{
		}

		public void Set(ZS_Vector3 position, float perc)
		{
			Position = position;
			Perc = perc;
		}

		/// <summary>
		/// Fields are read and written in this order: base, position, then perc. Sender and
		/// receiver must keep the same order.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			position.Parse(parser);
			perc.Parse(parser, "Perc");
		}
	}

	protected override void UpdateTentacleByPerc(Vector3 position, float perc)
	{
		if (IsControlling())
		{
			base.UpdateTentacleByPerc(position, perc);

			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<UpdateTentaclePercMessage>();
				message.Set(position, perc);
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
			}
		}
	}

	private void OnMessage(UpdateTentaclePercMessage message)
	{
		var time = Time.time;
		nextPosition = message.Position;
		// The window starts from the current fraction toward the new position and ends at the
		// received fraction.
		lastPullDistance = GetPercentageToTarget(nextPosition);
		// After a long frame the window is back-dated. For example, at Time.time 5.0 with
		// deltaTime 0.15, the window runs from 4.9 to 5.2, so interpolation starts a third of the
		// way along. After a normal frame it runs from 5.0 to 5.2.
		if (Time.deltaTime >= 0.1f)
		{
			lastUpdate = time - 0.1f;
		}
		else
		{
			lastUpdate = time;
		}
		nextUpdate = time + 0.2f;
		nextPullDistance = message.Perc;
		updateByPercentage = true;
	}

	#endregion

	#region UPDATE_DISTANCE

	public class UpdateTentacleDistanceMessage : InstancedGameMessage
	{
		public ZS_Vector3 Position
		{
			get { return position.v; }
			set { position.v = value; }
		}

		/// <summary>
		/// Unlike Perc, Distance is serialized as a plain float with no range packing.
		/// </summary>
		public float Distance;
		CompressedVector3 position = new CompressedVector3(1);

		public UpdateTentacleDistanceMessage() : base(EInstancedGameMessages.Tentacle_UpdateTentaclePositionDistance)
		{
		}

		public void Set(ZS_Vector3 position, float distance)
		{
			Position = position;
			Distance = distance;
		}

		/// <summary>
		/// Read and written in this order: base, position, then Distance.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			position.Parse(parser);
			parser.Serialize(ref Distance, "Distance");
		}
	}

	/// <summary>
	/// Returns the base result when controlling; on other peers it returns false and sends nothing.
	/// </summary>
	protected override bool UpdateTentacleByDistance(Vector3 position, float distance)
	{
		bool result = false;

		if (IsControlling())
		{
			result = base.UpdateTentacleByDistance(position, distance);

			if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				var message = ObjectPoolingSystem.GetInstance<UpdateTentacleDistanceMessage>();
				message.Set(position, distance);
				NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
			}
		}

		return result;
	}

	private void OnMessage(UpdateTentacleDistanceMessage message)
	{
		var time = Time.time;
		// Interpolation starts from the current head distance, or from 0 when no pull target is
		// set.
		lastPullDistance = PullTarget != null ? GetDistanceToHead() : 0.0f;
		if (Time.deltaTime >= 0.1f)
		{
			lastUpdate = time - 0.1f;
		}
		else
		{
			lastUpdate = time;
		}
		nextUpdate = time + 0.2f;
		nextPullDistance = message.Distance;
		// Clearing the flag makes Update follow PullTarget's live position instead of
		// nextPosition.
		updateByPercentage = false;
	}

	#endregion

	#endregion

	protected override void SetPulledPlayer(ZS_PlayerControl player)
	{
		// The base setter runs on every peer, but only the controller broadcasts. A null player is
		// sent as ZS_InstanceID.kInvalid.
		base.SetPulledPlayer(player);

		if (IsControlling() && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			var message = ObjectPoolingSystem.GetInstance<SetPulledPlayerMessage>();
			message.Set(player != null ? player.CharacterControl.InstanceID : ZS_InstanceID.kInvalid);
			NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, true);
		}
	}

	private void OnMessage(SetPulledPlayerMessage message)
	{
		// Clears the interpolation window and distances so that a window left from the previous
		// target is not reused.
		lastUpdate = 0.0f;
		nextUpdate = 0.0f;
		lastPullDistance = 0.0f;
		nextPullDistance = 0.0f;

		// An invalid id, an unknown object or a missing player control all end in
		// OnSetPulledPlayer(null), unlike the grab handler, which logs and returns.
		if (message.InstanceID.IsValid())
		{
			var networkBehaviour = ZS_NetworkComponentContainer.GetNetworkedObject(message.InstanceID);
			if (networkBehaviour != null)
			{
				var player = networkBehaviour.GetComponent<ZS_PlayerControl>();
				if (player != null)
				{
					OnSetPulledPlayer(player);
					return;
				}
			}
		}

		OnSetPulledPlayer(null);
	}

	#region MESSAGES
	/// <summary>
	/// Each message passes its EInstancedGameMessages id to the base constructor, and that id must
	/// match the one registered in Awake.
	/// </summary>
	public class UpdateControllingPlayerMessage : InstancedGameMessage
	{
		public PlayerIdentity Player;

		public UpdateControllingPlayerMessage() : base(EInstancedGameMessages.Tentacle_UpdateControllingPlayer)
		{
		}

		public void Set(PlayerIdentity player)
		{
			Player = player;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			// Only the player identity is serialized after the base fields.
			Player.Parse(parser);
		}
	}

	public class CancelMessage : InstancedGameMessage
	{
		public float Delay;

		public CancelMessage() : base(EInstancedGameMessages.Tentacle_Cancel)
		{
		}

		public void Set(float delay)
		{
			Delay = delay;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			// The delay is sent as a plain float and handed to OnCancel on receipt.
			parser.Serialize(ref Delay, "Delay");
		}
	}

	public class PlayerGrabbedMessage : InstancedGameMessage
	{
		public ZS_InstanceID PlayerID;

		public PlayerGrabbedMessage() : base(EInstancedGameMessages.Tentacle_PlayerGrabbed)
		{
		}

		public void Set(ZS_InstanceID playerID)
		{
			PlayerID = playerID;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			PlayerID.Parse(parser);
		}
	}

	/// <summary>
	/// Has no payload beyond the base fields, and Set does nothing.
	/// </summary>
	public class StartAttackingMessage : InstancedGameMessage
	{
		public StartAttackingMessage() : base(EInstancedGameMessages.Tentacle_StartAttacking)
		{
		}

		public void Set()
		{
		}
	}

	public class SetPulledPlayerMessage : InstancedGameMessage
	{
		public ZS_InstanceID InstanceID;

		public SetPulledPlayerMessage() : base(EInstancedGameMessages.Tentacle_SetPulledPlayer)
		{
		}

		public void Set(ZS_InstanceID instanceID)
		{
			InstanceID = instanceID;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			// An invalid id is serialized like any other and means no pulled player on receipt.
			InstanceID.Parse(parser);
		}
	}
	#endregion
}
