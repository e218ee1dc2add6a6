/*
 * Pins one player at a time when they enter a sphere trigger, with a cooldown between pins. A
 * player who enters is disabled at once if the cooldown has passed; otherwise they are queued.
 * Update starts the first queued player once the cooldown expires and discards the rest. While a
 * player is pinned, the animator's SpecialState is true and the "DoBitingDamage" animation event
 * deals damage. The pin ends on that player's death, on disabling this component, or on a cancel
 * callback, and ending it restarts the cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_PrisonerDisable : ZS_MonoBehaviour, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D, ZS_IOnPlayerDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, Effects.ZS_IDisableOwner, ZS_EffectsManager.ZS_IEffect
{
	/// <summary>
	/// The same tag is passed to SetDisable both when a disable starts and when it ends.
	/// </summary>
	public const string kDisablerType = "prisoner-pounce";

	[SerializeField]
	private ZS_CollisionDetection3D  disableDetection;
	[SerializeField]
	private float disableRange = 0.5f;
	List<ZS_PlayerControl> pendingDisabledPlayer = new List<ZS_PlayerControl>();
	/// <summary>
	/// Starting at MinValue makes CooldownExpired true on the first check, because MinValue plus
	/// the cooldown is still MinValue.
	/// </summary>
	float lastDisableActivated = float.MinValue;

	[SerializeField]
	private float disableCooldown = 2.0f;
	/// <summary>
	/// Static and passed by ref, so every instance shares one animator variable.
	/// </summary>
	static AnimatorVariable kAnimatorSpecialState = "SpecialState";
	[SerializeField]
	private float damage = 10.0f;

	ZS_CharacterControl characterControl;

	ZS_PlayerControl disabledPlayer;

	protected void Awake()
	{
		characterControl = GetComponent<ZS_CharacterControl>();
		ApplyDisableDetectionRange();
		// Damage is dealt only through this animation event, never directly from a trigger.
		characterControl.AnimatorEvents.ListenForEvent("DoBitingDamage", DoDisableDamage);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
		// Keeps the trigger radius in sync with disableRange when the value is edited in the
		// inspector.
		ApplyDisableDetectionRange();
		characterControl = GetComponent<ZS_CharacterControl>();
	}

	private void ApplyDisableDetectionRange()
    {
		disableDetection.GetComponent<SphereCollider>().radius = disableRange;
	}

	protected void OnEnable()
	{
		disableDetection.callbackSystem_TriggerEnter.Register(this); 
		disableDetection.callbackSystem_TriggerExit.Register(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
	}

	protected void OnDisable()
    {
		disableDetection.callbackSystem_TriggerEnter.Unregister(this);
		disableDetection.callbackSystem_TriggerExit.Unregister(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
		if (disabledPlayer != null)
			EndDisable(disabledPlayer);
	}

	protected void Update()
	{
		if (disabledPlayer == null)
        {
			if(pendingDisabledPlayer.Count > 0 && CooldownExpired())
            {
				// Only the first queued player is pinned; the others are discarded and must enter
				// the trigger again to be queued.
				StartDisable(pendingDisabledPlayer[0]);
				pendingDisabledPlayer.Clear();
			}
        }
	}

	private void DoDisableDamage()
	{
		// Unity's bool conversion is also false for a destroyed object.
		if (disabledPlayer)
		{
			disabledPlayer.Health.TakeDamage(null, damage, new ZS_Vector3(), EDamageType.Physical, gameObject, EAttackType.Direct, false);
		}
	}

	bool CooldownExpired()
    {
		// For example, a pin that ended at 10.0 with a 2.0 cooldown allows the next one from 12.0
		// onward.
		return lastDisableActivated + disableCooldown <= Time.time;
    }

	void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, UnityEngine.Collider other)
	{
		// While a player is pinned, new arrivals are neither pinned nor queued.
		if (disabledPlayer != null)
			return;

		ZS_PhysicsProperties physics = other.gameObject.GetComponent<ZS_PhysicsProperties>();
		if (physics != null && physics.Health != null)
		{
			// Maps the collider to a player through its physics properties and the target of its
			// Health; non-player targets are ignored.
			ZS_PlayerControl player = physics.Health.TargetGameObject.GetComponent<ZS_PlayerControl>();
			if (player != null)
			{
				if(CooldownExpired())
					StartDisable(player);
				else
					pendingDisabledPlayer.Add(player);
			}
		}
	}

	void ZS_IOnTriggerExit3D.CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, UnityEngine.Collider other)
	{
		if (pendingDisabledPlayer == null)
			return;

		ZS_PhysicsProperties physics = other.gameObject.GetComponent<ZS_PhysicsProperties>();
		if (physics != null && physics.Health != null)
		{
			ZS_PlayerControl player = physics.Health.TargetGameObject.GetComponent<ZS_PlayerControl>();
			if (pendingDisabledPlayer.Contains(player) == true)
			{
				pendingDisabledPlayer.Remove(player);
			}
		}
	}

    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
		// A queued player just leaves the queue; the pinned player is released, which starts the
		// cooldown.
		if (pendingDisabledPlayer.Contains(player) == true)
		{
			pendingDisabledPlayer.Remove(player);
		}
		else if (disabledPlayer == player)
		{
			EndDisable(player);
		}
	}

	private void StartDisable(ZS_PlayerControl player)
    {
		disabledPlayer = player;
		disabledPlayer.SetDisable(this, true, kDisablerType);
		characterControl.AnimatorEvents.SetBool(ref kAnimatorSpecialState, true);
	}

	/// <summary>
	/// Works on the disabledPlayer field and does not read the argument, so it must only run while
	/// a pin is active.
	/// </summary>
	private void EndDisable(ZS_PlayerControl player)
	{
		disabledPlayer.SetDisable(this, false, kDisablerType);
		characterControl.AnimatorEvents.SetBool(ref kAnimatorSpecialState, false);
		disabledPlayer = null;
		// The cooldown counts from the end of a pin, not from its start.
		lastDisableActivated = Time.time;
	}

	void Effects.ZS_IDisableOwner.OnPlayerDisableCancel(MonoBehaviour owner)
	{
		EndDisable(owner.GetComponent<ZS_PlayerControl>());
	}
}
