/*
 * A zombie component that grabs a player with a tentacle and drags them in. Each frame it picks a
 * player, which is the stored pull target or else the closest one. If that player is in range and
 * in line of sight, it turns on a special animator state. Animator events then mark the attack as
 * started and show the tentacle, which grows toward the player until it reaches them. On reaching
 * them it deals one-off grab damage, disables the player under the tentacle-pull disabler, and
 * drags them toward the zombie while dealing damage each second. The exit paths all run through
 * Cancel, which releases the player, resets the flags, hides the tentacle and schedules the next
 * allowed attack.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent (typeof(ZS_ZombieController))]
public class ZS_TentaclePull : ZS_MonoBehaviour, ZS_IOnCharacterDied, Effects.ZS_IDisableOwner, ZS_EffectsManager.ZS_IEffect, ZS_IOnPlayerBodyChanged, ZS_IEnemyDamageModifier
{
	public const string kDisablerType = "tentacle-pull";

	[SerializeField, HideInInspector] private CachedComponent<ZS_ZombieController> zombieController;
	[SerializeField, HideInInspector] private CachedComponent<ZS_CharacterControl> characterControl;

	[SerializeField] private ZS_TentacleController tentacleObject;

	[SerializeField] private DatabaseValueFloat _tentacleRange;
	[SerializeField] private DatabaseValueFloat _pullingSpeed;
	[SerializeField] private DatabaseValueFloat _tentacleMovementSpeed;
	[SerializeField] private DatabaseValueFloat _escapeDistance;
	[SerializeField] private DatabaseValueFloat _pullPlayerToDistance;
	[SerializeField] private DatabaseValueFloat _damageOnFirstGrab;
	[SerializeField] private DatabaseValueFloat releaseTime;

	/// <summary>
	/// How far the tentacle has grown, in world units, while reaching for the target; it grows each
	/// frame in Update and is reset to zero by OnCancel and OnInitialise.
	/// </summary>
	float tongueDistanceReached = 0;

	/// <summary>
	/// Set by the SpecialStateEnter animator event, not by StartAttacking; the tentacle only grows
	/// while both this and isTentacleSpawned are true.
	/// </summary>
	bool isAttacking = false;
	bool startedAttacking = false;
	bool targetReached = false;

	/// <summary>
	/// Set by the TentacleStartThing animator event, which also shows the tentacle object.
	/// </summary>
	bool isTentacleSpawned = false;

	[SerializeField] private DatabaseValueFloat _damagePerSecond;
	/// <summary>
	/// A multiplier set through ApplyDamageModifier and applied to both the grab damage and the
	/// damage per second.
	/// </summary>
	float damageModifier = 1;

	private static AnimatorVariable kAnimator_SpecialState = "SpecialState";
	private static AnimatorVariable kAnimator_SpecialStateMultiple = "SpecialStateMultiple";

	/// <summary>
	/// Set only once a player is grabbed; while it is non-null, Update runs the drag branch and
	/// skips targeting.
	/// </summary>
	ZS_PlayerControl disabledPlayer;
	/// <summary>
	/// Chosen when an attack starts and kept across frames, so the tentacle keeps aiming at the
	/// same player even if another one comes closer.
	/// </summary>
	ZS_PlayerControl pullTarget;

	public ZS_PlayerControl DisabledPlayer => disabledPlayer;
	public ZS_PlayerControl PullTarget => pullTarget;

	ZS_ZombieController ZombieController => zombieController.GetComponent;
	ZS_CharacterControl CharacterControl => characterControl.GetComponent;

	private AnimatorEvents AnimatorEvents => CharacterControl.AnimatorEvents;

	[SerializeField] private DatabaseValueFloat _tentacleAttackCooldown;
	[SerializeField] private DatabaseValueFloat _tentacleAttackCooldownCancel;
	/// <summary>
	/// No new attack can start before this time; starting at float.MinValue means the first attack
	/// needs no wait. For example, Cancel at time 10 with a delay of 5 blocks attacks until after
	/// 15.
	/// </summary>
	float nextAttack = float.MinValue;
	/// <summary>
	/// Dragging continues only while Time.time is below this, which is set to the grab time plus
	/// releaseTime.
	/// </summary>
	float autoReleaseTime = 0;

	/// <summary>
	/// The player's position at the moment of the grab; Update uses it as the tentacle's fixed
	/// endpoint and to work out the tentacle's full length.
	/// </summary>
	Vector3 grabbedTargetPosition;

	/// <summary>
	/// Lifts both ends of each line-of-sight ray by 0.25 units on the y axis.
	/// </summary>
	private static readonly ZS_Vector3 kConstOffset = new ZS_Vector3(0f, 0.25f, 0f);

	public ZS_TentaclePull ()
	{
		zombieController = new CachedComponent<ZS_ZombieController> (this, ESourceOfCachedComponent.Self, true, true, false, false);
		characterControl = new CachedComponent<ZS_CharacterControl> (this, ESourceOfCachedComponent.Self, true, true, false, false);
	}


	#region UnityMessages
	protected virtual void Awake ()
	{
		// Registering for body changes is how the animator event listeners get attached to each
		// new body.
		CharacterControl.OnPlayerBodyChanged.Register(this);

		tentacleObject.SetActive (false);
		CharacterControl.callback_OnCharacterDied.Register (this);
		CharacterControl.OnInitialiseCallback.AddListener (OnInitialise);
	}

	/// <summary>
	/// Cancelling here takes the disabler off any held player, so they are not left disabled once
	/// this component stops updating.
	/// </summary>
	protected virtual void OnDisable ()
	{
		Cancel (_tentacleAttackCooldown);
		pullTarget = null;
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();
	}
	#endregion


	#region Local
	/// <summary>
	/// Resetting the timers on initialise lets a reused zombie attack at once, with no leftover
	/// cooldown or stale tentacle length.
	/// </summary>
	private void OnInitialise ()
	{
		nextAttack = float.MinValue;
		autoReleaseTime = 0;
		tongueDistanceReached = 0;

		AnimatorEvents.SetBool(kAnimator_SpecialStateMultiple, true);
	}

	private bool IsElectrocuted ()
	{
		return AnimatorEvents.GetBool (ZS_CharacterControl.kAnimatorBeingElectrocuted);
	}

	protected virtual void Update ()
	{
		Vector3 thisPosition = transform.position;

		if (disabledPlayer != null) {
			Vector3 position = disabledPlayer.transform.position;

			ZS_Vector3 targetDelta = (ZS_Vector3)(thisPosition - position);

			float distance = targetDelta.magnitude;
			ZS_Vector3 direction = targetDelta.normalized;

			// Damage scales with frame time; for example, 10 per second times a modifier of 1
			// times a 0.02 s frame gives 0.2 this frame.
			float damage = _damagePerSecond * damageModifier * Time.deltaTime;
			if (damage > 0) {
				disabledPlayer.Health.TakeDamage (null, damage, direction, EDamageType.Physical, gameObject, EAttackType.Buffered, false);
			}

			//To keep it traumatic for player
			if (distance > _pullPlayerToDistance && !IsElectrocuted () && Time.time < autoReleaseTime) {
				// Direction points from the player to the zombie, so moving along its XZ part
				// pulls the player in, and rotating toward the negated vector turns the player to
				// face away from the zombie.
				ZS_Vector2 xz = direction.XZ;
				disabledPlayer.CharacterControl.MovePlayer (xz, _pullingSpeed);
				disabledPlayer.CharacterControl.RotateTowards (xz * -1);

				// The ratio is the current distance over the distance at the time of the grab,
				// clamped to 0..1; for example, grabbed at 8 units and now 4 units away gives 0.5,
				// so the tentacle shortens as the player comes closer.
				float tentacleLength = (thisPosition - grabbedTargetPosition).magnitude;
				UpdateTentacleByPerc (grabbedTargetPosition, Mathf.Clamp (distance / tentacleLength, 0f, 1f));
			} else {
				// The player is close enough, the zombie is electrocuted, or time ran out: the
				// player's position is forced to update and they are released with the normal
				// cooldown.
				disabledPlayer.ForceUpdatePosition ();
				Cancel (_tentacleAttackCooldown);
			}
		} else {
			// Targeting runs only when a player manager exists and this zombie is inside the play
			// area.
			if (SingletonBase<ZS_PlayerManagerClient>.Instance && SingletonBase<ZS_PlayerManagerClient>.Instance.IsInPlayArea(thisPosition)) {
				ZS_PlayerControl player = pullTarget == null ? GetClosestPlayer (thisPosition) : pullTarget;

				bool isElectrocuted = IsElectrocuted ();

				if (player != null && !isElectrocuted) {
					bool playerHasDisableEffect = player.HasActiveDisabler ();

					// Starting only turns on the animator state and stores the target; the reach
					// phase waits for the SpecialStateEnter and TentacleStartThing events. The
					// line-of-sight check is cast in both directions.
					if (!isAttacking && !startedAttacking && !playerHasDisableEffect) {
						Vector3 targetPosition = player.transform.position;

						if (nextAttack < Time.time && Maths.IsWithinDistance (_tentacleRange, thisPosition, targetPosition) && CheckCollisions(thisPosition + kConstOffset, targetPosition + kConstOffset, false, true, true, true)) {
							StartAttacking ();
							SetPulledPlayer (player);
						}
					} else if (isAttacking && isTentacleSpawned) {
						Vector3 targetPosition = player.transform.position;

						// Something else has disabled the player while the tentacle was still
						// reaching, so this attack is dropped.
						if (playerHasDisableEffect) {
							Cancel (_tentacleAttackCooldown);
							return;
						}

						if (!CheckCollisions (thisPosition + kConstOffset, targetPosition + kConstOffset, false, true, true, true)) {
							//cancelletation of attack because the player is behcind a wall. so:
							Cancel (_tentacleAttackCooldownCancel);
							return;
						}

						// For example, a speed of 20 and a 0.05 s frame grow the tentacle by 1
						// unit.
						tongueDistanceReached += _tentacleMovementSpeed * Time.deltaTime;

						// A true result from the tentacle controller is taken as the tip having
						// reached the player, which triggers the grab.
						if (UpdateTentacleByDistance (targetPosition, tongueDistanceReached) && !isElectrocuted) {
							ZS_Vector3 delta = (ZS_Vector3)(thisPosition - targetPosition);
							ZS_Vector3 direction = delta.normalized;

							//Special attack damage logic yeeeah
							float damage = _damageOnFirstGrab * damageModifier;
							if (damage > 0) {
								player.Health.TakeDamage (null, damage, direction, EDamageType.Physical, gameObject, EAttackType.Direct, false);
							}

							PlayerGrabbed (player);
							autoReleaseTime = Time.time + releaseTime;
							return;
						}

						// Giving up with the normal cooldown happens when the player moves past
						// the escape distance or the zombie gets electrocuted mid-reach.
						if (!Maths.IsWithinDistance (_escapeDistance, thisPosition, targetPosition) || isElectrocuted) {
							Cancel (_tentacleAttackCooldown);
						}
					}
				} else {
					// With no usable target, cancelling happens only if a tentacle is out or the
					// zombie is electrocuted, so an idle zombie does not keep pushing its cooldown
					// back.
					if (isTentacleSpawned || isElectrocuted) {
						Cancel (_tentacleAttackCooldown);
					}
				}
			}
		}
	}

	/// <summary>
	/// Each virtual wrapper lets a subclass change a step while still calling the non-virtual On
	/// method for the base behaviour.
	/// </summary>
	protected virtual void SetPulledPlayer (ZS_PlayerControl player) {
		OnSetPulledPlayer (player);
	}
	protected void OnSetPulledPlayer (ZS_PlayerControl player) {
		pullTarget = player;
	}

	protected virtual ZS_PlayerControl GetClosestPlayer (Vector3 position) {
		return ZS_PlayerManagerClient.GetClosestPlayer (position);
	}

	protected virtual void StartAttacking () {
		OnStartAttacking ();
	}
	protected void OnStartAttacking () {
		AnimatorEvents.SetBool(kAnimator_SpecialState, true);
	}
	protected virtual void PlayerGrabbed (ZS_PlayerControl player) {
		OnPlayerGrabbed (player);
	}
	protected void OnPlayerGrabbed (ZS_PlayerControl player) {
		if (player != null){
			// The grab stat is counted only when the grabbed player's owner is the current one.
			if (player.CharacterControl.Owner.IsCurrent){
				ZS_GlobalStatsManager.IncrementStat (ZS_GlobalStatsManager.EStat.GrabbedByTentacle, 1);
			}
		}
		targetReached = true;

		player.SetDisable (this, true, kDisablerType);
		disabledPlayer = player;

		if (player != null){
			grabbedTargetPosition = player.transform.position;
		}
	}

	/// <summary>
	/// Returns true when no blocking collider lies between the two points. The optional reverse
	/// ray, cast from the far end back, catches colliders that a ray starting inside them would
	/// miss. The pooled raycast cache is released before returning.
	/// </summary>
	public static bool CheckCollisions (ZS_Vector3 from, ZS_Vector3 to, bool ignoreSmallHits = false, bool checkBuildings = true, bool checkExtra = false, bool checkReverse = false)
	{
		ZS_Vector3 delta = to - from;
		bool pathClear = true;

		ZS_RaycastCache cache = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();

		pathClear = CheckCollisionInternal(from, delta, ignoreSmallHits, checkBuildings, checkExtra, pathClear, cache);

		if (pathClear && checkReverse)
		{
			pathClear = CheckCollisionInternal(from + delta, new ZS_Vector3(-delta.x, -delta.y, -delta.z), ignoreSmallHits, checkBuildings, checkExtra, pathClear, cache);
		}

		cache.Release();

		return pathClear;
	}

	private static bool CheckCollisionInternal(ZS_Vector3 from, ZS_Vector3 delta, bool ignoreSmallHits, bool checkBuildings, bool checkExtra, bool pathClear, ZS_RaycastCache cache)
	{
		// The ray's length is limited to the segment, and checkExtra adds the extra layer to the
		// mask.
		int rcount = Physics.RaycastNonAlloc((Vector3)from, (Vector3)delta, cache.hits, delta.magnitude, checkExtra ? ZS_GameUtilities.GetLayerPhysicalAndNavMeshObstacleAndExtra() : ZS_GameUtilities.GetLayerPhysicalAndNavMeshObstacle());

		for (int k = 0; k < rcount; k++)
		{
			RaycastHit hit = cache.hits[k];
			GameObject collidedObject = hit.transform.gameObject;

			ZS_PhysicsProperties physicsProperties = collidedObject.GetComponent<ZS_PhysicsProperties>();
			// Objects with no physics properties block only if they are on the navmesh obstacle
			// layer or, when checkExtra is set, on the extra layer; all others are ignored.
			if (physicsProperties == null)
			{
				if (!(collidedObject.layer == ZS_GameUtilities.GetLayerIndexNavMeshObstacle() || (checkExtra && collidedObject.layer == ZS_GameUtilities.GetExtraLayer())))
				{
					continue;
				}

				pathClear = false;
				break;
			}

			if (ignoreSmallHits && !physicsProperties.hitSmall.canBeHit)
				continue;

			//If this is a navmesh obstacle, we can pretty much guarantee there are no 
			//special slowdowns etc.
			if (physicsProperties.Health == null)
			{
				pathClear = false;
				break;
			}

			//Is this element a door or debris?
			if (checkBuildings)
			{
				// With checkBuildings, a damageable object blocks only when its health target is a
				// building. Without it, objects that have a health component never block.
				GameObject healthTarget = physicsProperties.Health.TargetGameObject;

				if (healthTarget == null)
					continue;

				if (healthTarget.GetComponent<ZS_BuildingBase>() != null)
				{
					pathClear = false;
					break;
				}
			}
		}

		return pathClear;
	}

	/// <summary>
	/// Cancels when the character that died is the pull target, the held player, or this zombie
	/// itself.
	/// </summary>
	void ZS_IOnCharacterDied.OnCharacterDied (ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		if ((pullTarget != null && pullTarget.CharacterControl == character) || ((disabledPlayer != null && disabledPlayer.CharacterControl == character || CharacterControl == character)))
			Cancel (_tentacleAttackCooldown);
	}

	protected virtual void Cancel (float delay) {
		OnCancel (delay);
	}
	protected void OnCancel (float delay) {
		// The disabler is removed before the reference is cleared, so the player is never left
		// disabled with no owner able to release them.
		if (disabledPlayer != null) {
			disabledPlayer.SetDisable (this, false, kDisablerType);
			disabledPlayer = null;
		}

		SetPulledPlayer (null);

		AnimatorEvents.SetBool(kAnimator_SpecialState, false);
		isAttacking = startedAttacking = targetReached = isTentacleSpawned = false;
		tentacleObject.SetActive (false);

		tongueDistanceReached = 0;
		// Every cancel starts a cooldown; callers pass either the normal cooldown or the shorter
		// or longer one used when line of sight was lost.
		nextAttack = Time.time + delay;
	}
	protected virtual bool UpdateTentacleByDistance (Vector3 position, float distance) {
		return OnUpdateTentacleByDistance (position, distance);
	}
	protected bool OnUpdateTentacleByDistance (Vector3 position, float distance) {
		return tentacleObject.UpdateTargetByDistance ((ZS_Vector3)position, distance);
	}
	protected float GetDistanceToHead ()
	{
		return tentacleObject.GetDistanceToHead ();
	}
	protected float GetPercentageToTarget (Vector3 position)
	{
		return tentacleObject.GetPercentageToTarget (position);
	}
	protected virtual void UpdateTentacleByPerc (Vector3 position, float perc) {
		OnUpdateTentacleByPerc (position, perc);
	}
	protected void OnUpdateTentacleByPerc (Vector3 position, float perc) {
		tentacleObject.UpdateTargetByPerc (position, perc);
	}

	#endregion



	#region CallBacks
	/// <summary>
	/// These animator event handlers drive the attack state: entering the special state starts the
	/// reach, leaving it cancels, and the spawn event shows the tentacle.
	/// </summary>
	void OnTentacleAttackStarted () {
		isAttacking = true;
	}
	void OnTentacleAttackEnded () {
		Cancel (_tentacleAttackCooldown);
	}
	void OnTentacleStartThing () {
		isTentacleSpawned = true;
		tentacleObject.SetActive (true);
	}

	/// <summary>
	/// Called when the player's disable is ended from elsewhere; this component releases its side
	/// of the grab too.
	/// </summary>
	void Effects.ZS_IDisableOwner.OnPlayerDisableCancel (MonoBehaviour owner)
	{
		Cancel (_tentacleAttackCooldown);
	}

	void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged (ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
	{
		// The listeners are attached to the new body's animator events each time the body changes.
		AnimatorEvents animatorEvents = characterControl.AnimatorEvents;

		animatorEvents.ListenForEvent ("SpecialStateEnter", OnTentacleAttackStarted);
		animatorEvents.ListenForEvent ("SpecialStateExit", OnTentacleAttackEnded);
		animatorEvents.ListenForEvent ("TentacleStartThing", OnTentacleStartThing);
	}

	void ZS_IEnemyDamageModifier.ApplyDamageModifier (float modifier)
	{
		// The modifier replaces the earlier value rather than stacking with it.
		damageModifier = modifier;
	}
	#endregion
}
