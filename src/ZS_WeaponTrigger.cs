/*
 * Times shots for a weapon and gates firing by firing mode. The owner reports press and release
 * through SetTrigger, asks CanFire before a shot, calls Trigger when one fires and polls
 * ShouldStop to end a sequence. Each of these goes to the FiringModeBase that FiringModeManager
 * keeps for the selected mode. Single and burst modes count shots and reset on release after a
 * completed burst, on equip, or when a reload ends. Trigger also adds the shot delay to
 * currentShotDelay, which LateUpdate counts down to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_WeaponTrigger : ZS_WeaponPart, ZS_IOnGunReloadEnded
{
	public enum FiringModeEnum
	{
		Automatic,
		Single,
		Burst2,
		Burst3
	}
	[SerializeField] FiringModeEnum firingMode;
	[SerializeField] DatabaseValuesFloat fireDelays;
	[SerializeField] ZS_Skill_IncreaseHelper skillIncreaseFireRate = new ZS_Skill_IncreaseHelper(isIncreasing: false, baseValue: 1);
	public FiringModeEnum FiringMode
	{
		get { return firingMode; }
	}
	/// <summary>
	/// Multiplies the per-level delay by the skill multiplier for the owner's identity, or for the
	/// local matchmaking identity when there is no owner; a delay of 0.1 with multiplier 0.8 gives
	/// 0.08 seconds.
	/// </summary>
	public float ShotDelay (int level)
	{
		var weapon = Weapon;
		PlayerIdentity playerIdentity;
		if (weapon.OwningPlayer != null)
			playerIdentity = weapon.OwningPlayer.PlayerIdentity;
		else
			playerIdentity = PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity;
		return fireDelays[level] * skillIncreaseFireRate.Value (playerIdentity);
	}
	/// <summary>
	/// The shot delay at the weapon's current level.
	/// </summary>
	public float ShotDelay ()
	{ return ShotDelay (Weapon.CurrentLevel); }
	/// <summary>
	/// A delay of 0.08 gives 12.5 shots per second; a delay of zero or less is logged and replaced
	/// with 0.01, giving 100.
	/// </summary>
	public float ShotsPerSecond (int level)
	{
		float f = ShotDelay (level);
		if (f <= 0)
		{
			DebugWrapper.LogException ("The given shot delay for weapon " + UnityUtilities.GetFullName (this) + " is lower than 0, settings it to 1",
				this);
			f = 0.01f;
		}
		return 1 / f;
	}
	protected override void OnInitialise ()
	{
		base.OnInitialise ();
		firingModeManager.SetWeaponTriggerParent (this);
		// Registering here lets a finished reload clear half-completed bursts through
		// OnGunReloadEnded.
		Weapon.GunReloadEndedCallbacks.Register (this);
	}
	protected void LateUpdate ()
	{
		// Counts down and clamps at zero.
		if (currentShotDelay > 0)
		{
			currentShotDelay -= Time.deltaTime;
			if (currentShotDelay < 0)
				currentShotDelay = 0;
		}
	}
	/// <summary>
	/// One strategy object per firing mode; trigger is a back-reference that FiringModeManager
	/// fills in, and it is read for the live trigger state.
	/// </summary>
	[System.Serializable]
	abstract class FiringModeBase
	{
		public ZS_WeaponTrigger trigger;
		protected float lastReleaseTime;
		public abstract bool ShouldStop ();
		public virtual void SetTriggerState (TriggerState triggerState)
		{
			if (triggerState == TriggerState.Released)
				lastReleaseTime = Time.time;
		}
		public virtual void Trigger ()
		{ }
		public virtual bool CanFire ()
		{ return true; }
		public virtual void Reset ()
		{ }
	}
	[System.Serializable]
	class FiringModeAutomatic : FiringModeBase
	{
		/// <summary>
		/// Automatic fire stops as soon as the trigger is released, or when no parent trigger is
		/// set.
		/// </summary>
		public override bool ShouldStop ()
		{ return trigger == null || trigger.currentTriggerState == TriggerState.Released; }
	}
	/// <summary>
	/// Allows up to nrShots shots per press. In Burst3 with the trigger held, the third Trigger
	/// call moves to WaitingForRelease, so CanFire is false and ShouldStop is true until release
	/// resets it. A release after the first shot leaves it in Shooting, so ShouldStop stays false
	/// and the burst finishes, resetting on the third shot.
	/// </summary>
	[System.Serializable]
	class FiringModeNthShot : FiringModeBase
	{
		enum FiringState
		{
			WaitingForShot,
			Shooting,
			WaitingForRelease
		}
		FiringState firingState;
		int nrShots, shots;
		public FiringModeNthShot (int nrShots)
		{ this.nrShots = nrShots; }
		public override void SetTriggerState (TriggerState triggerState)
		{
			base.SetTriggerState (triggerState);
			if (triggerState == TriggerState.Released && shots == nrShots)
				Reset ();
		}
		public override bool CanFire ()
		{ return base.CanFire () && shots < nrShots; }
		public override bool ShouldStop ()
		{
			if (trigger == null)
				return true;
			// && binds tighter than ||, so this means stop when the trigger is released before a
			// burst starts, or when a finished burst waits for release.
			return firingState == FiringState.WaitingForShot && trigger.currentTriggerState == TriggerState.Released ||
				firingState == FiringState.WaitingForRelease;
		}
		public override void Trigger ()
		{
			base.Trigger ();
			shots++;
			if (shots == nrShots)
			{
				if (trigger.currentTriggerState == TriggerState.Released)
					Reset ();
				else
					firingState = FiringState.WaitingForRelease;
			} else
				firingState = FiringState.Shooting;
		}
		public override void Reset ()
		{
			base.Reset ();
			shots = 0;
			firingState = FiringState.WaitingForShot;
		}
	}
	[System.Serializable]
	class FiringModeManager
	{
		FiringModeAutomatic automatic = new FiringModeAutomatic ();
		FiringModeNthShot burst1 = new FiringModeNthShot (1);
		FiringModeNthShot burst2 = new FiringModeNthShot (2);
		FiringModeNthShot burst3 = new FiringModeNthShot (3);
		/// <summary>
		/// Returns the same four instances every time, so each mode keeps its own counters across
		/// mode switches; an undefined enum value throws.
		/// </summary>
		internal FiringModeBase this[FiringModeEnum state]
		{
			get
			{
				switch (state)
				{
					case FiringModeEnum.Automatic:
						return automatic;
					case FiringModeEnum.Single:
						return burst1;
					case FiringModeEnum.Burst2:
						return burst2;
					case FiringModeEnum.Burst3:
						return burst3;
				}
				throw new System.NotImplementedException ();
			}
		}
		public void SetWeaponTriggerParent (ZS_WeaponTrigger trigger)
		{
			// Runs over every enum value, so every mode object gets the back-reference.
			foreach (FiringModeEnum fme in EnumHelper<FiringModeEnum>.GetValues ())
			{
				this[fme].trigger = trigger;
			}
		}
		public void Reset ()
		{
			foreach (FiringModeEnum fme in EnumHelper<FiringModeEnum>.GetValues ())
			{
				this[fme].Reset ();
			}
		}
	}
	public enum TriggerState
	{
		Pressed, Released
	}
	FiringModeManager firingModeManager = new FiringModeManager ();
	/// <summary>
	/// Starts released so burst modes do not begin waiting for a release.
	/// </summary>
	TriggerState currentTriggerState = TriggerState.Released;
	public override void OnEquipped ()
	{
		base.OnEquipped ();
		// Equipping resets every mode so a half-finished burst does not carry over.
		firingModeManager.Reset ();
	}
	public bool CanFire ()
	{
		return firingModeManager[firingMode].CanFire ();
	}
	public override void SetTrigger (TriggerState triggerState)
	{
		base.SetTrigger (triggerState);
		// Stored first so the mode object sees the current state through its trigger reference.
		currentTriggerState = triggerState;
		firingModeManager[firingMode].SetTriggerState (triggerState);
	}
	float currentShotDelay;
	public void Trigger ()
	{
		// Accumulated rather than assigned, so any delay still left adds to the new one.
		currentShotDelay += ShotDelay ();
		firingModeManager[firingMode].Trigger ();
	}
	public bool ShouldStop ()
	{
		return firingModeManager[firingMode].ShouldStop ();
	}
	public void OnGunReloadEnded (ZS_WeaponBase weapon)
	{
		firingModeManager.Reset ();
	}
}
