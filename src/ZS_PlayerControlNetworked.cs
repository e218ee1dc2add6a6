/*
 * Keeps a player character in step across the network: the owning client sends its ground
 * position, facing, aim and animation blend each tick, and other clients ease their copy toward
 * each received sample over a short time window. Awake wires the tick callback and the message
 * handlers on the character control. Those handlers fill the last/next fields that
 * NetworkOtherUpdate reads. Turret entry and exit, forced teleports and the invulnerability and
 * berserk states go out as reliable messages and are replayed through the same overridable methods
 * on receivers. The nested classes define each payload.
 */
using UnityEngine;
public class ZS_PlayerControlNetworked : ZS_PlayerControl, ZS_IOnRequestSync
{
	public ZS_PlayerControlNetworked() : base() {}

	/// <summary>
	/// Start and end times of the current interpolation window; Time.time is placed between them to
	/// get the blend factor.
	/// </summary>
	private float lastUpdate, nextUpdate;

	/// <summary>
	/// Interpolation endpoints on the ground plane, with x holding world x and y holding world z;
	/// the animation pair is the movement blend vector at the same two moments.
	/// </summary>
	private ZS_Vector2 
		lastPosition, lastAnimation, 
		nextPosition, nextAnimation;
	/// <summary>
	/// Yaw in degrees at the start and end of the window.
	/// </summary>
	private float
		lastRotation, nextRotation;
	
	/// <summary>
	/// Registers the per-tick callback and one handler per incoming message type; the overloaded
	/// OnMessage methods are chosen by the message type each Register call names.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ZS_CharacterControl c = CharacterControl;
		c.NetworkTickUpdateRegister(NetworkTickUpdate);
		c.Register<PlayerMovementMessage>(EInstancedGameMessages.NetworkedPlayer_MovementMessage, OnNetworkedPlayer_MovementMessage);
		c.Register<PlayerEntersTurretMessage>(EInstancedGameMessages.NetworkedPlayer_PlayerEntersTurret, OnMessage);
		c.Register<PlayerExitTurretMessage>(EInstancedGameMessages.NetworkedPlayer_PlayerExitTurret, OnMessage);
		c.Register<ForceUpdatePositionMessage>(EInstancedGameMessages.NetworkedPlayer_ForceUpdatePosition, OnMessage);
		c.Register<SetInvulnerableStateMessage>(EInstancedGameMessages.NetworkedPlayer_SetInvulnerableState, OnMessage);
		c.Register<SetBerserkStateMessage>(EInstancedGameMessages.NetworkedPlayer_SetBerserkState, OnMessage);

		// Once the network object is initialised, the lerp fields are collapsed onto the current
		// transform, so remote copies do not slide in from default values.
		c.OnInitialiseCallback.AddListener(OnNetworkInitialise);
	}

	protected override void Update()
	{
		base.Update();
		// Remote copies are re-interpolated every rendered frame, not only on network ticks, so
		// movement stays smooth between samples.
		if(!CharacterControl.Owner.IsCurrent)
		{
			NetworkOtherUpdate();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnRequestSync>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnRequestSync>(this);
	}

	/// <summary>
	/// Answers a sync request by sending only the requesting player a reliable enter-turret message
	/// for the current turret; nothing is sent when no turret is active.
	/// </summary>
	void ZS_IOnRequestSync.OnRequestSync(PlayerIdentity player)
	{
		if(activeTurret)
		{
			ZS_CharacterControl c = CharacterControl;
			
			PlayerEntersTurretMessage m = ObjectPoolingSystem.GetInstance<PlayerEntersTurretMessage>();
			m.Set(activeTurret.InstanceID);
			
			c.SendNetworkMessage(player, m, true, EMessageReliability.Reliable);
		}
	}

	protected override void OnSetDisable(bool isEnabled, string disableType)
	{
		base.OnSetDisable(isEnabled, disableType);
		// Toggling the disabled state may move the character, so interpolation restarts from
		// wherever the transform now is.
		UpdateStartingLerpPosition();
	}

	private void OnNetworkInitialise()
	{
		UpdateStartingLerpPosition();
	}
		
	/// <summary>
	/// Sets both ends of the position, rotation and time pairs to the current transform and time,
	/// so NetworkOtherUpdate holds the character in place until the next movement sample arrives.
	/// </summary>
	private void UpdateStartingLerpPosition()
	{
		Transform t = transform;

		lastUpdate = nextUpdate = Time.time;
		Vector3 pos = t.position;
		lastPosition = nextPosition = new ZS_Vector2(pos.x, pos.z);
		lastRotation = nextRotation = t.eulerAngles.y;
	}

	/// <summary>
	/// Starts a new interpolation window from a received sample: the start is the transform as
	/// currently shown, the end is the sent state, and the aim values are applied at once rather
	/// than blended.
	/// </summary>
	private void OnNetworkedPlayer_MovementMessage(PlayerIdentity playerIdentity, PlayerMovementMessage message)
	{
		float time = Time.time;

		Transform t = transform;
		Vector3 pos = t.position;
		
		// Starting from the displayed position rather than the previous target avoids a visible
		// jump when a sample arrives before the last window has finished.
		lastPosition = new ZS_Vector2(pos.x, pos.z);
		lastRotation = t.eulerAngles.y;

		if(Time.deltaTime >= 0.1f)// if we're doing fewer updates than the network tick rate, lerp out of 0.1 seconds ago
		{
			lastUpdate = time - 0.1f;
		}
		else
		{
			lastUpdate = time;
		}
		lastAnimation = CharacterControl.GetMovementAnimationValues();
		
		nextPosition = message.Position;
		// For example, a sample at Time.time 10 with deltaTime 0.05 gives a window from 10 to
		// 10.2. With deltaTime 0.15 the window runs from 9.9 to 10.2, so Time.time already sits a
		// third of the way in.
		nextUpdate = time + 0.2f;
		nextAnimation = message.AnimationVector;
		nextRotation = message.Rotation;

		CharacterControl.SetGunTarget(message.Target);
		SetTargetObjectTo(message.ActualTargetObjectPosition);
	}

	/// <summary>
	/// Runs once per network tick. The owner broadcasts its state, and remote copies normally
	/// interpolate. On the host, a remote copy with an active disabler is broadcast from this
	/// machine instead.
	/// </summary>
	private void NetworkTickUpdate()
	{
		PlayerIdentity player = CharacterControl.Owner;
		if(player.IsCurrent)
		{
			NetworkTickCurrentUpdate();
		}
		else
		{
			bool hasDisabler = HasActiveDisabler();
			// if not, update everyone else's positions
			if(!hasDisabler || !PlatformIntegrationBase.Matchmaking.AreWeHost)
			{
				NetworkOtherUpdate();
			}
			else
			{
				NetworkTickCurrentUpdate();
			}
		}
	}

	/// <summary>
	/// Sends state only when matchmaking allows messages and the character is not on a turret,
	/// matching NetworkOtherUpdate, which also skips turret occupants.
	/// </summary>
	private void NetworkTickCurrentUpdate()
	{
		if(PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			if(!IsOnTurret)
			{
				// using the object pooling system avoids garbage allocations
				PlayerMovementMessage message = ObjectPoolingSystem.GetInstance<PlayerMovementMessage>();
				
				// grab all the values
				ZS_CharacterControl c = CharacterControl;
				Transform t = transform;
				Vector3 pos = t.position;
				
				// Only x and z go into the position; receivers rebuild the height from the
				// terrain.
				message.Set(new ZS_Vector2(pos.x, pos.z),
							c.WeaponTarget, c.WeaponTargetSet, actualTargetObjectPosition,
							c.GetMovementAnimationValues(),
							t.eulerAngles.y);

				// Unreliable delivery suits this stream because each sample replaces the previous
				// one, and a lost sample is covered by the next tick.
				CharacterControl.SendNetworkMessage(message, true, EMessageReliability.Unreliable);
			}
		}
	}

	private void NetworkOtherUpdate()
	{
		if(!IsOnTurret)
		{
			// The blend factor comes from where Time.time falls between lastUpdate and nextUpdate.
			float percentage = UnityUtilities.CalculatePercentage(Time.time, lastUpdate, nextUpdate, true);
			ZS_Vector2 pos = ZS_Vector2.Lerp(lastPosition, nextPosition, percentage);
			ZS_Vector2 animVec = ZS_Vector2.Lerp(lastAnimation, nextAnimation, percentage);
			// LerpAngle blends along the shorter arc, so going from 350 to 10 degrees passes
			// through 0 instead of turning 340 degrees back.
			float rot = Mathf.LerpAngle(lastRotation, nextRotation, percentage);
			
			Transform t = transform;
			// Height is resampled from the terrain at the interpolated x and z (pos.y holds world
			// z), because movement samples carry no height.
			t.position = new Vector3(pos.x, ZS_HeightInformation.Instance.GetTerrainHeightSmooth(pos.x, pos.y), pos.y);
			Vector3 eulerAngles = t.eulerAngles;
			eulerAngles.y = rot;
			t.eulerAngles = eulerAngles;
			
			CharacterControl.SetMovementAnimationValues(animVec, 0, 0);
		}
	}

	/// <summary>
	/// Only a successful entry is announced, and only by the owning client. When a remote copy
	/// enters through the received message, Owner.IsCurrent is false, so the message is not echoed
	/// back out.
	/// </summary>
	public override bool EnterTurret(ZS_BuildingUsableTurret turret)
	{
		if(base.EnterTurret(turret))
		{
			ZS_CharacterControl c = CharacterControl;

			if(c.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
			{
				PlayerEntersTurretMessage m = ObjectPoolingSystem.GetInstance<PlayerEntersTurretMessage>();
				m.Set(turret.InstanceID);

				c.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, m, true, EMessageReliability.Reliable);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resolves the sent instance ID to a turret and enters it locally. An unknown ID is ignored
	/// quietly, while an object without a turret component is logged as an edge case.
	/// </summary>
	private void OnMessage(PlayerEntersTurretMessage message)
	{
		var networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.TurretID);
		if(networkedObject == null)
			return;

		var turret = networkedObject.GetComponent<ZS_BuildingUsableTurret>();
		if(turret == null)
		{
			DebugWrapper.LogException("There is no turret component on the given networked object, actual object is " + UnityUtilities.GetFullName(networkedObject), DebugWrapper.ErrorSeverity.EdgeCase);
			return;
		}

		EnterTurret(turret);
	}

	/// <summary>
	/// Exit returns nothing to check, so the owner announces it after the base call whenever
	/// matchmaking allows messages.
	/// </summary>
	public override void ExitTurret(ZS_BuildingUsableTurret turret)
	{
		base.ExitTurret(turret);

		ZS_CharacterControl c = CharacterControl;
		
		if(c.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			PlayerExitTurretMessage m = ObjectPoolingSystem.GetInstance<PlayerExitTurretMessage>();
			m.Set(turret.InstanceID);
			
			c.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, m, true, EMessageReliability.Reliable);
		}
	}

	/// <summary>
	/// Mirrors the enter handler; ExitTurret on a remote copy sends nothing because the copy's
	/// owner is not current.
	/// </summary>
	private void OnMessage(PlayerExitTurretMessage message)
	{
		var networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.TurretID);
		if(networkedObject == null)
			return;

		var turret = networkedObject.GetComponent<ZS_BuildingUsableTurret>();
		if(turret == null)
		{
			DebugWrapper.LogException("There is no turret component on the given networked object, actual object is " + UnityUtilities.GetFullName(networkedObject), DebugWrapper.ErrorSeverity.EdgeCase);
			return;
		}

		ExitTurret(turret);
	}

	/// <summary>
	/// Sends the position with full height and reliable delivery, because, unlike the movement
	/// stream, no later message replaces it.
	/// </summary>
	public override void ForceUpdatePosition()
	{
		base.ForceUpdatePosition();
		if(PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			ForceUpdatePositionMessage message = ObjectPoolingSystem.GetInstance<ForceUpdatePositionMessage>();
			message.Set((ZS_Vector3)transform.position);
			CharacterControl.SendNetworkMessage(message, true, EMessageReliability.Reliable);
		}
	}

	private void OnMessage(ForceUpdatePositionMessage message)
	{
		// After the jump both interpolation ends are reset; otherwise the next frame would lerp
		// the character back toward the old target.
		transform.position = (Vector3)message.Position;
		UpdateStartingLerpPosition();
	}

	/// <summary>
	/// Only the client whose identity raised the change broadcasts it, and the sender identity
	/// travels in the message so receivers can pass it on to ApplyInvulnerabilityState.
	/// </summary>
	protected override void InvulnerabilityStateChange(PlayerIdentity sender, SkillCooldown.EState before, SkillCooldown.EState after, float runTime, float cooldown)
	{
		base.InvulnerabilityStateChange(sender, before, after, runTime, cooldown);
		if(sender.IsCurrent)
		{
			SetInvulnerableStateMessage m = ObjectPoolingSystem.GetInstance<SetInvulnerableStateMessage>();
			m.Set(sender, before, after, runTime, cooldown);
			CharacterControl.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, m, true, EMessageReliability.Reliable);
		}
	}
	
	private void OnMessage(SetInvulnerableStateMessage message)
	{
		ApplyInvulnerabilityState(message.Sender, message.After, message.RunTime, message.Cooldown);
	}

	/// <summary>
	/// Berserk changes are broadcast by the owning client; the message holds no sender, so
	/// receivers apply it to this character.
	/// </summary>
	protected override void BerserkStateChange(SkillCooldown.EState before, SkillCooldown.EState after, float damage, float runTime, float cooldown)
	{
		base.BerserkStateChange(before, after, damage, runTime,cooldown);
		if(CharacterControl.Owner.IsCurrent)
		{
			SetBerserkStateMessage m = ObjectPoolingSystem.GetInstance<SetBerserkStateMessage>();
			m.Set(before, after, damage, runTime, cooldown);
			CharacterControl.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, m, true, EMessageReliability.Reliable);
		}
	}

	private void OnMessage(SetBerserkStateMessage message)
	{
		// The owner sent this state and holds it already; its echo carries no times.
		if(CharacterControl.Owner.IsCurrent)
			return;
		ApplyBerserkState(message.After, message.Damage, message.RunTime, message.Cooldown);
	}

	/// <summary>
	/// Carries one movement sample. Position, aim and animation are packed through compressed
	/// wrappers, with the animation axes and the rotation compressed over fixed ranges.
	/// </summary>
	public class PlayerMovementMessage : InstancedGameMessage
	{
		private const float kMin = -1f, kMax = 1f;

		private CompressedVector2 position = new CompressedVector2(2);
		public ZS_Vector2 Position
		{
			get{ return position.v; }
			set{ position.v = value; }
		}

		private CompressedVector3 target = new CompressedVector3(1);
		public ZS_Vector3 Target
		{
			get{ return target.v; }
			set{ target.v = value; }
		}

		public bool TargetSet;

		private CompressedFloatRanged animationX = new CompressedFloatRanged(1, kMin, kMax);
		private CompressedFloatRanged animationY = new CompressedFloatRanged(1, kMin, kMax);
		public ZS_Vector2 AnimationVector
		{
			get{ return new ZS_Vector2(animationX.Value, animationY.Value); }
			set
			{
				// Values outside -1 to 1 are clamped first, since the ranged compression covers
				// only that span; an input of 1.4 is sent as 1.
				animationX.Value = Mathf.Clamp(value.x, kMin, kMax);
				animationY.Value = Mathf.Clamp(value.y, kMin, kMax);
			}
		}

		private CompressedFloatRanged rotation = new CompressedFloatRanged(1, 0f, 360f);
		public float Rotation
		{
			get{ return rotation.Value; }
			set{ rotation.Value = value; }
		}

		private CompressedVector3 actualTargetObjectPosition = new CompressedVector3(1);
		public ZS_Vector3 ActualTargetObjectPosition
		{
			get{ return actualTargetObjectPosition.v; }
			set{ actualTargetObjectPosition.v = value; }
		}

		public PlayerMovementMessage() : base(EInstancedGameMessages.NetworkedPlayer_MovementMessage)
		{}

		public void Set(ZS_Vector2 position, ZS_Vector3 target, bool set, ZS_Vector3 actualTargetObjectPosition, ZS_Vector2 animationVector, float rotation)
		{
			this.Position = position;
			this.Target = target;
			this.TargetSet = set;
			this.ActualTargetObjectPosition = actualTargetObjectPosition;
			this.AnimationVector = animationVector;
			// The yaw passes through WrapNumber with the same 0 to 360 bounds that the rotation
			// field is compressed over.
			this.Rotation = ZS_Utilities.WrapNumber(rotation, 0f, 360f);
		}

		/// <summary>
		/// Each field passes through the parser in a fixed sequence that forms the message layout,
		/// so any reordering or new field must keep writer and reader running this same order.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			// compressed values
			position.Parse(parser);
			target.Parse(parser);
			
			// booleans
			parser.Serialize(ref TargetSet, "TargetSet");
			
			// vectors
			actualTargetObjectPosition.Parse(parser);
			
			// floats
			animationX.Parse(parser, "AnimationX");
			animationY.Parse(parser, "AnimationY");
			rotation.Parse(parser, "Rotation");
		}
	}
	/// <summary>
	/// One-shot message naming the turret by its network instance ID; the exit message has the same
	/// shape.
	/// </summary>
	public class PlayerEntersTurretMessage : InstancedGameMessage
	{
		public ZS_InstanceID TurretID;
		
		public PlayerEntersTurretMessage() : base(EInstancedGameMessages.NetworkedPlayer_PlayerEntersTurret)
		{ }
		
		public void Set(ZS_InstanceID turretID)
		{
			TurretID = turretID;
		}
		
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			TurretID.Parse(parser);
		}
	}

	public class PlayerExitTurretMessage : InstancedGameMessage
	{
		public ZS_InstanceID TurretID;
		
		public PlayerExitTurretMessage() : base(EInstancedGameMessages.NetworkedPlayer_PlayerExitTurret)
		{ }

		public void Set(ZS_InstanceID turretID)
		{
			TurretID = turretID;
		}
		
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			TurretID.Parse(parser);
		}
	}

	public class ForceUpdatePositionMessage : InstancedGameMessage
	{
		private CompressedVector3 position = new CompressedVector3(2);
		public ZS_Vector3 Position
		{
			get{ return position.v; }
			set{ position.v = value; }
		}

		public ForceUpdatePositionMessage() : base(EInstancedGameMessages.NetworkedPlayer_ForceUpdatePosition)
		{ }

		public void Set(ZS_Vector3 position)
		{
			this.Position = position;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			position.Parse(parser);
		}
	}

	public class SetInvulnerableStateMessage : InstancedGameMessage
	{
		public PlayerIdentity Sender;

		/// <summary>
		/// Enum states are kept in uint backing fields so the parser can serialise them, and the
		/// properties cast back to the enum.
		/// </summary>
		private uint before;
		public ZS_PlayerControl.SkillCooldown.EState Before
		{
			get{ return(ZS_PlayerControl.SkillCooldown.EState)before; }
			set{ before = (uint)value; }
		}
		private uint after;
		public ZS_PlayerControl.SkillCooldown.EState After
		{
			get{ return(ZS_PlayerControl.SkillCooldown.EState)after; }
			set{ after = (uint)value; }
		}
		public float RunTime;
		public float Cooldown;

		public SetInvulnerableStateMessage() : base(EInstancedGameMessages.NetworkedPlayer_SetInvulnerableState)
		{ }

		public void Set(PlayerIdentity sender, ZS_PlayerControl.SkillCooldown.EState before, ZS_PlayerControl.SkillCooldown.EState after, float runTime, float cooldown)
		{
			this.Sender = sender;
			this.Before = before;
			this.After = after;
			this.RunTime = runTime;
			this.Cooldown = cooldown;
		}
		
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			Sender.Parse(parser);
			parser.Serialize(ref before, 2, "before");
			parser.Serialize(ref after, 2, "after");
			parser.Serialize(ref RunTime, "RunTime");
			parser.Serialize(ref Cooldown, "Cooldown");
		}
	}

	/// <summary>
	/// Holds the same state fields as the invulnerability message plus damage, but no sender
	/// identity.
	/// </summary>
	public class SetBerserkStateMessage : InstancedGameMessage
	{
		private uint before;
		public ZS_PlayerControl.SkillCooldown.EState Before
		{
			get{ return(ZS_PlayerControl.SkillCooldown.EState)before; }
			set{ before = (uint)value; }
		}
		private uint after;
		public ZS_PlayerControl.SkillCooldown.EState After
		{
			get{ return(ZS_PlayerControl.SkillCooldown.EState)after; }
			set{ after = (uint)value; }
		}
		public float Damage;
		public float RunTime;
		public float Cooldown;

		public SetBerserkStateMessage() : base(EInstancedGameMessages.NetworkedPlayer_SetBerserkState)
		{ }

		public void Set(ZS_PlayerControl.SkillCooldown.EState before, ZS_PlayerControl.SkillCooldown.EState after, float damage, float runTime, float cooldown)
		{
			this.Before = before;
			this.After = after;
			this.Damage = damage;
			this.RunTime = runTime;
			this.Cooldown = cooldown;
		}
		
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref before, 2, "before");
			parser.Serialize(ref after, 2, "after");
			parser.Serialize(ref Damage, "Damage");
			parser.Serialize(ref RunTime, "RunTime");
			parser.Serialize(ref Cooldown, "Cooldown");
		}
	}
}
