/*
 * A turret that aims within a configurable arc, shows idle, attacking, down and exhausted looks,
 * and is reloaded by player interaction, with the host deciding what happens and telling the other
 * peers through messages. While the host is sending messages, it pushes the aim point each network
 * tick, and also sends state changes, interactibility, trigger state and reloads; the registered
 * OnMessage overloads apply the same changes when those messages arrive. A client's interaction
 * only sends a reload request to the host, which reloads and then broadcasts the reload to
 * everyone. IsTurretActive (the base updateTarget flag), lastBeep and currentSentryState are the
 * state shared by these paths.
 */
using System;
using UnityEngine;

public class ZS_BuildingAutomatedTurret : ZS_BuildingTurret
{
	/// <summary>
	/// Static, so every turret uses one animator parameter; it is passed by ref to SetBool.
	/// </summary>
	private static AnimatorVariable animatorStateVariable = "State";

	[SerializeField]
	private AutomatedSettings automatedSettings;

	[SerializeField]
	private Material materialIdle;

	[SerializeField]
	private Material materialAttacking;

	[SerializeField]
	private Material materialDown;

	[SerializeField]
	private ZS_Laser[] lasers;

	[SerializeField]
	private AnimatorEvents animatorEvents;

	[SerializeField]
	private ZS_AudioController weaponAudioSource;

	[SerializeField]
	private AudioCollection shutDownCollection;

	[SerializeField]
	private AudioCollection rearmBeepsCollection;

	[SerializeField]
	private float rearmBeepIntervals = 1f;

	[SerializeField]
	private Transform targetingCentre;

	/// <summary>
	/// Zero means no rearm beeping; SetState_Down sets it to the current time, and each beep then
	/// sets it again.
	/// </summary>
	private float lastBeep;

	[SerializeField]
	private Transform refillIconParent;

	private TurretState currentSentryState;

	private ZS_Vector3 lastLookAt;

	[SerializeField]
	private DatabaseValueBool distributeReward;

	[SerializeField]
	private ZS_Skill_IncreaseHelper skillSearchDistance = new ZS_Skill_IncreaseHelper(true);

	/// <summary>
	/// Scales by the local player's skill, while SearchDistance scales by the Owner's, so the drawn
	/// radius can differ from the real one when the local player is not the owner.
	/// </summary>
	public override float RadiusShownDistance => automatedSettings._searchDistance * skillSearchDistance.Value(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);

	/// <summary>
	/// The arc is symmetric about forward: a _searchAngle of 45 gives -45 to 45 degrees.
	/// </summary>
	public override float RadiusShownMinAngle => 0f - (float)automatedSettings._searchAngle;

	public override float RadiusShownMaxAngle => automatedSettings._searchAngle;

	public float SearchDistance => automatedSettings._searchDistance * skillSearchDistance.Value(base.Owner);

	public float SearchAngle => automatedSettings._searchAngle;

	/// <summary>
	/// Clearing this stops the base class from updating its target; OnTurretOutOfAmmo clears it and
	/// a successful reload sets it.
	/// </summary>
	public bool IsTurretActive
	{
		get
		{
			return updateTarget;
		}
		set
		{
			updateTarget = value;
		}
	}

	public ZS_Vector3 TargetingCentre => targetingCentre.position;

	protected override bool DistributeReward()
	{
		return distributeReward;
	}

	protected override void Awake()
	{
		base.Awake();
		// Lasers are sized once here from SearchDistance, using the Owner at Awake time; later
		// skill changes do not resize them.
		UpdateLaserLength();
		Interactible.OnInteract.AddListener(OnPlayerInteracted);
		UpdateInteractibility();
		Register<OnStateChangedMessage>(EInstancedGameMessages.Sentry_OnStateChanged, OnMessage);
		Register<TriggerStateChangedMessage>(EInstancedGameMessages.Turret_TriggerStateChanged, OnMessage);
		Register<LookAtMessage>(EInstancedGameMessages.Turret_LookAt, OnMessage);
		Register<SetInteractibilityMessage>(EInstancedGameMessages.Sentry_SetInteractibility, OnMessage);
		Register<ReloadSentryMessage>(EInstancedGameMessages.Sentry_ReloadSentry, OnMessage);
		// Only the host sends, and only when the target position differs from the last one sent;
		// the message goes out unreliable.
		NetworkTickUpdateRegister(delegate
		{
			PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
			if (matchmaking.ShouldSendMessages && matchmaking.AreWeHost)
			{
				Vector3 turretTargetPosition = TurretTargetPosition;
				if (lastLookAt != turretTargetPosition)
				{
					lastLookAt = turretTargetPosition;
					LookAtMessage item = ObjectPoolingSystem.GetInstance<LookAtMessage>();
					item.Set(turretTargetPosition);
					SendNetworkMessage(item, autoRelease: true, EMessageReliability.Unreliable);
				}
			}
		});
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		// Beeps only while lastBeep is set: entering Down at t=10 with a 1 second interval beeps
		// on the first frame after t=11, then about every second.
		if (lastBeep > 0f)
		{
			float time = UnityEngine.Time.time;
			if (lastBeep + rearmBeepIntervals < time)
			{
				lastBeep = time;
				weaponAudioSource.PlayOneShot(rearmBeepsCollection);
			}
		}
	}

	private void UpdateLaserLength()
	{
		foreach (ZS_Laser laser in lasers)
		{
			laser.MaxLength = SearchDistance;
		}
	}

	/// <summary>
	/// Projects forward onto the XZ plane, takes its angle, subtracts SearchAngle and turns the
	/// result back into a flat 3D direction; RightSideVector adds it instead.
	/// </summary>
	public ZS_Vector3 LeftSideVector()
	{
		Vector3 forward = base.transform.forward;
		return ZS_Utilities.VectorFromAngleDeg(ZS_Utilities.CalculateAngleDeg(new ZS_Vector2(forward.x, forward.z)) - SearchAngle).XZY(0f);
	}

	public ZS_Vector3 RightSideVector()
	{
		Vector3 forward = base.transform.forward;
		return ZS_Utilities.VectorFromAngleDeg(ZS_Utilities.CalculateAngleDeg(new ZS_Vector2(forward.x, forward.z)) + SearchAngle).XZY(0f);
	}

	/// <summary>
	/// Draws both arc edges at height 1 using the raw _searchDistance, without the skill
	/// multiplier.
	/// </summary>
	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		if (BarrelEnd != null)
		{
			Vector3 forward = base.transform.forward;
			float forwardAngle = ZS_Utilities.CalculateAngleDeg(new ZS_Vector2(forward.x, forward.z));
			float rightAngle = forwardAngle + SearchAngle;
			float leftAngle = forwardAngle - SearchAngle;
			Gizmos.color = UnityEngine.Color.green;
			ZS_Vector3 leftStart = new ZS_Vector3(base.transform.position.x, 1f, base.transform.position.z);
			Gizmos.DrawLine(leftStart, leftStart + (ZS_Utilities.VectorFromAngleDeg(leftAngle) * (float)automatedSettings._searchDistance).XZY(0f));
			ZS_Vector3 rightStart = new ZS_Vector3(base.transform.position.x, 1f, base.transform.position.z);
			Gizmos.DrawLine(rightStart, rightStart + (ZS_Utilities.VectorFromAngleDeg(rightAngle) * (float)automatedSettings._searchDistance).XZY(0f));
		}
	}

	/// <summary>
	/// The host reloads at once; any other peer sends the request to the host alone and waits for
	/// the host's broadcast.
	/// </summary>
	private void OnPlayerInteracted(ZS_PlayerControl control)
	{
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
			ReloadSentry();
			return;
		}
		ReloadSentryMessage instance = ObjectPoolingSystem.GetInstance<ReloadSentryMessage>();
		instance.Set();
		SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, instance, autoRelease: true);
	}

	/// <summary>
	/// Interactibility is updated even when no reload happened. The host then sends the reload to
	/// all, so the other peers also run this method.
	/// </summary>
	private void ReloadSentry()
	{
		if (Weapon.CanReload())
		{
			Weapon.Reload();
			IsTurretActive = true;
		}
		UpdateInteractibility();
		if (PlatformIntegrationBase.Matchmaking.AreWeHost)
		{
			ReloadSentryMessage instance = ObjectPoolingSystem.GetInstance<ReloadSentryMessage>();
			instance.Set();
			SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, instance, autoRelease: true);
		}
	}

	private void UpdateInteractibility()
	{
		// Interactable when the turret is inactive or can reload, and the magazine either holds
		// stored ammo or has no stored ammo limit. Example: inactive, StoredAmmo 0, StoredAmmoMax
		// 30 gives false; active with CanReload false also gives false.
		SetInteractibility((!IsTurretActive || Weapon.CanReload()) && (Weapon.Magazine.StoredAmmo != 0 || Weapon.Magazine.StoredAmmoMax == 0));
	}

	protected override void OnTurretOutOfAmmo(ZS_PlaneWeaponBase weapon)
	{
		base.OnTurretOutOfAmmo(weapon);
		IsTurretActive = false;
		UpdateInteractibility();
	}

	/// <summary>
	/// The lastBeep parameter hides the field, hence this.lastBeep. A null material turns the
	/// lasers off instead of recoloring them.
	/// </summary>
	private void SetState_Common(float lastBeep, bool animatorState, Material laserMaterial, bool refillActive)
	{
		this.lastBeep = lastBeep;
		animatorEvents.SetBool(ref animatorStateVariable, animatorState);
		ZS_Laser[] array = lasers;
		foreach (ZS_Laser zS_Laser in array)
		{
			zS_Laser.CurrentMaterial = laserMaterial;
			zS_Laser.gameObject.SetActive(laserMaterial != null);
		}
		refillIconParent.gameObject.SetActive(refillActive);
	}

	/// <summary>
	/// Any value outside the four states throws, including a corrupt state number from a message.
	/// </summary>
	public void SetState(TurretState turretState)
	{
		switch (turretState)
		{
		case TurretState.Idle:
			SetState_Idle();
			break;
		case TurretState.Attacking:
			SetState_Attacking();
			break;
		case TurretState.Down:
			SetState_Down();
			break;
		case TurretState.Exhausted:
			SetState_Exhausted();
			break;
		default:
			throw new NotImplementedException(turretState.ToString());
		}
	}

	public void SetState_Idle()
	{
		SetState_Common(0f, animatorState: true, materialIdle, refillActive: false);
		// The assignment records the new state and passes it on in one step.
		OnStateChanged(currentSentryState = TurretState.Idle);
	}

	public void SetState_Attacking()
	{
		SetState_Common(0f, animatorState: true, materialAttacking, refillActive: false);
		OnStateChanged(currentSentryState = TurretState.Attacking);
	}

	public void SetState_Down()
	{
		// Starts the rearm beep timer and shows the refill icon, unlike the other states.
		SetState_Common(UnityEngine.Time.time, animatorState: false, materialDown, refillActive: true);
		weaponAudioSource.PlayOneShot(shutDownCollection);
		OnStateChanged(currentSentryState = TurretState.Down);
	}

	public void SetState_Exhausted()
	{
		SetState_Common(0f, animatorState: false, null, refillActive: false);
		weaponAudioSource.PlayOneShot(shutDownCollection);
		// Exhausted destroys the turret through its own Health, dealing float.MaxValue damage with
		// no instigator.
		Health.TakeDamage(null, float.MaxValue, ZS_Vector3.zero, EDamageType.Unknown, base.gameObject);
		OnStateChanged(currentSentryState = TurretState.Exhausted);
	}

	private void OnMessage(OnStateChangedMessage message)
	{
		SetState(message.State);
	}

	public void RotateInDirection(ZS_Vector3 direction)
	{
		LookAt(BarrelEnd.position + direction);
	}

	public void RotateToTarget(ZS_Vector3 target)
	{
		LookAt(target);
	}

	private void OnMessage(ReloadSentryMessage message)
	{
		ReloadSentry();
	}

	private void SetInteractibility(bool isInteractible)
	{
		Interactible.enabled = isInteractible;
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.ShouldSendMessages && matchmaking.AreWeHost)
		{
			SetInteractibilityMessage instance = ObjectPoolingSystem.GetInstance<SetInteractibilityMessage>();
			instance.Set(isInteractible);
			SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, instance, autoRelease: true);
		}
	}

	private void OnMessage(SetInteractibilityMessage message)
	{
		SetInteractibility(message.IsInteractible);
	}

	protected override void OnTriggerStateChanged(PlayerIdentity sendingIdentity, ZS_WeaponTrigger.TriggerState triggerState)
	{
		base.OnTriggerStateChanged(sendingIdentity, triggerState);
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.ShouldSendMessages && matchmaking.AreWeHost)
		{
			TriggerStateChangedMessage instance = ObjectPoolingSystem.GetInstance<TriggerStateChangedMessage>();
			instance.Set(triggerState);
			SendNetworkMessage(instance, autoRelease: true);
		}
	}

	/// <summary>
	/// Replays the received trigger state as a Fire call on behalf of OwningPlayer.
	/// </summary>
	private void OnMessage(PlayerIdentity sendingIdentity, TriggerStateChangedMessage message)
	{
		Fire(sendingIdentity, OwningPlayer, message.TriggerState, null);
	}

	private void OnMessage(LookAtMessage message)
	{
		LookAt(message.Target);
	}

	/// <summary>
	/// Virtual, so subclasses can react to state changes; here it only broadcasts the state while
	/// this peer is the host and sending messages.
	/// </summary>
	protected virtual void OnStateChanged(TurretState state)
	{
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if (matchmaking.ShouldSendMessages && matchmaking.AreWeHost)
		{
			OnStateChangedMessage instance = ObjectPoolingSystem.GetInstance<OnStateChangedMessage>();
			instance.Set(state);
			SendNetworkMessage(instance, autoRelease: true);
		}
	}

	/// <summary>
	/// Carries no data: receiving this message type is itself the reload signal, so Set stores
	/// nothing.
	/// </summary>
	public class ReloadSentryMessage : InstancedGameMessage
	{
		public ReloadSentryMessage()
			: base(EInstancedGameMessages.Sentry_ReloadSentry)
		{
		}

		public void Set()
		{
		}
	}

	public class SetInteractibilityMessage : InstancedGameMessage
	{
		public bool IsInteractible;

		public SetInteractibilityMessage()
			: base(EInstancedGameMessages.Sentry_SetInteractibility)
		{
		}

		public void Set(bool isInteractible)
		{
			IsInteractible = isInteractible;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref IsInteractible, "IsInteractible");
		}
	}

	public class OnStateChangedMessage : InstancedGameMessage
	{
		/// <summary>
		/// The state travels as a byte cast to and from TurretState; all four states fit.
		/// </summary>
		private byte state;

		public TurretState State
		{
			get
			{
				return (TurretState)state;
			}
			set
			{
				state = (byte)value;
			}
		}

		public OnStateChangedMessage()
			: base(EInstancedGameMessages.Sentry_OnStateChanged)
		{
		}

		public void Set(TurretState state)
		{
			State = state;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref state, 2, "state");
		}
	}

	/// <summary>
	/// Tuning values read as database values and converted to float where used.
	/// </summary>
	[Serializable]
	private struct AutomatedSettings
	{
		public DatabaseValueFloat _searchDistance;

		public DatabaseValueFloat _searchAngle;
	}

	public enum TurretState
	{
		Idle,
		Attacking,
		Down,
		Exhausted
	}
}
