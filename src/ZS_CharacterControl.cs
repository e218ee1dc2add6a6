/*
 * Runs a movable, damageable character, player or zombie, and defines the speed factor that
 * slowing effects attach to it. On enable the character registers with the character manager, its
 * own health-change callbacks and the effects manager, and on disable it unregisters. Movement
 * goes from MovePlayer, which smooths the input and scales it by the product of all active speed
 * modifiers, to MovePlayerAboslute, which snaps the new position to terrain height and can push it
 * out of overlapping colliders. A health change that reports this character's death leads to
 * OnCharacterDied, which releases both triggers, unequips the item and raises the died callbacks.
 */
using Effects;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One multiplicative speed factor plus the slow-down receiver that owns it; ZS_CharacterControl
/// keeps these in a list and multiplies them together.
/// </summary>
[System.Serializable]
public class ZS_CharacterSlownessModifier
{
	/// <summary>
	/// 1 leaves speed unchanged and 0.5 halves it; it is read each time SpeedModifier runs, so
	/// changing it takes effect on the next movement call.
	/// </summary>
	public float Modifier { get { return modifier; } set { modifier = value; } }
	private float modifier = 0.0f;
	public ZS_IEffect_SlowDown Owner { get; private set; }

	public ZS_CharacterSlownessModifier(float modifier, ZS_IEffect_SlowDown owner = null)
	{
		this.modifier = modifier;
		this.Owner = owner;
	}

	/// <summary>
	/// Hands this instance back to its Owner for removal, so an Owner must have been passed to the
	/// constructor; removal is by reference, so it must be the same object that was added.
	/// </summary>
	public void Terminate()
	{
		Owner.SpeedModiferFromEffectTerminate(this);
	}
}

/// <summary>
/// The required components are fetched in Awake and used in OnEnable without null checks.
/// </summary>
[RequireComponent(typeof(ZS_Health), typeof(ZS_Faction), typeof(Rigidbody))]
public class ZS_CharacterControl : ZS_WorldElement, ZS_IOnChangeHealth, ZS_IEffect_SlowDown, ZS_EffectsManager.ZS_IEffect
{
	#region Nested Definitions

	/// <summary>
	/// Carries health and armour to another instance; UpdateInitialState sends it and OnMessage
	/// applies it.
	/// </summary>
	public class SetHealthMessage : InstancedGameMessage
	{
		public float CurrentHealth;
		public float CurrentArmour;

		public SetHealthMessage() : base(EInstancedGameMessages.SetHealth)
		{
		}

		public void Set(float currentHealth, float currentArmour)
		{
			CurrentHealth = currentHealth;
			CurrentArmour = currentArmour;
		}

		/// <summary>
		/// Base fields are handled first, then the two values under fixed names.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref CurrentHealth, "CurrentHealth");
			parser.Serialize(ref CurrentArmour, "CurrentArmour");
		}
	}

	/// <summary>
	/// An ElectrocuteUntil of 0 means no electrocution is running; Electrocute and
	/// ElectrocutionCheck both rely on that value.
	/// </summary>
	[System.Serializable]
	private struct ElectrocutionInfo
	{
		public bool canBeElectrocuted;
		public float ElectrocuteUntil { get; set; }
	}

	public enum ECharacterType
	{
		Player,
		ZombieNormal,
		ZombieSpecial,
		ZombieBoss
	};

	#endregion

	#region Private Components
	[SerializeField][HideInInspector]
	private CachedComponent<ZS_Health> health;
	[SerializeField][HideInInspector]
	private CachedComponent<ZS_EffectsManager> effectsManager;
	[SerializeField][HideInInspector]
	private CachedComponent<ZS_PassRootMotion> passRootMotion;
	[SerializeField][HideInInspector]
	private CachedComponent<Rigidbody> rigidodyComponent;
	private ZS_Faction faction = null;
	#endregion

	#region Auto Components
	public ZS_Health Health { get { return health.GetComponent; } }
	public ZS_EffectsManager EffectsManager { get { return effectsManager.GetComponent; } }
	public ZS_PassRootMotion PassRootMotion { get { return passRootMotion.GetComponent; } }
	public Rigidbody RigidodyComponent { get { return rigidodyComponent.GetComponent; } }
	#endregion

	/// <summary>
	/// Health, rigidbody and effects manager are looked up on this object or its children, the
	/// root-motion passer only on this object; PassRootMotion and EffectsManager are null-checked
	/// before use.
	/// </summary>
	public ZS_CharacterControl()
	{
		health = new CachedComponent<ZS_Health>(this, ESourceOfCachedComponent.ChildOrSelfObject);
		rigidodyComponent = new CachedComponent<Rigidbody>(this, ESourceOfCachedComponent.ChildOrSelfObject);
		effectsManager = new CachedComponent<ZS_EffectsManager>(this, ESourceOfCachedComponent.ChildOrSelfObject);
		passRootMotion = new CachedComponent<ZS_PassRootMotion>(this, ESourceOfCachedComponent.SelfObject, false, false);
	}

	#region Serialized Fields
	[Tooltip("Where the feet touch the ground, used to ensure the character is touching the ground")]
	[SerializeField]
	private Transform groundLevelTransform;
	[SerializeField]
	private ZS_ItemSelector itemSelection;
	#endregion

	#region Private Variables
	private Rigidbody rigidbody;
	private List<ZS_CharacterSlownessModifier> speedModifiers = new List<ZS_CharacterSlownessModifier>();
	#endregion

	#region Movement control
	[SerializeField]
	private float rotationDampness = 0.1f;
	[SerializeField]
	private float movementDampness = 0.1f;
	private bool gravityEnabled = true;
	#endregion

	#region Public Fields
	[System.NonSerialized]
	public bool ShouldCallCharacterDied = true;
	public GlobalLocalCallbackSystem<ZS_IOnCharacterDied> callback_OnCharacterDied;
	public CallbackSystem<ZS_IOnCharacterSpeedModifierChanged> OnCharacterSpeedModifierChanged;
	public UnityEvent OnInitialiseCallback = new UnityEvent();
	#endregion

	#region Public Properties
	public ZS_ItemSelector ItemSelection { get { return itemSelection; } }
	public ZS_EFaction GetFaction { get { return faction.Faction; } }
	public Rigidbody Rigidbody { get { return rigidbody; } }
	public bool GravityEnabled { get { return gravityEnabled; } set { gravityEnabled = value; } }
	/// <summary>
	/// Negated local height of the feet marker, so feet at local y -0.9 give 0.9;
	/// groundLevelTransform must be assigned.
	/// </summary>
	public float GetYOffsetToGround { get { return -groundLevelTransform.transform.localPosition.y; } }
	public ZS_AnimationCharacterReceiver CharacterReceiver { get { return characterReceiver; } }
	public bool IsControlledByRootMotion { get { return movementControlledByRootMotion; } }
	public float CharacterHeight { get { return characterHeight; } }
	/// <summary>
	/// Half the character height above the pivot; with the default height of 2 this is 1 unit up.
	/// HeightLimit below uses the full height.
	/// </summary>
	public ZS_Vector3 TargetPoint { get { return transform.position + new ZS_Vector3(0.0f, characterHeight * 0.5f, 0.0f); } }
	public ZS_Vector3 HeightLimit { get { return transform.position + new ZS_Vector3(0.0f, characterHeight, 0.0f); } }
	public ZS_ConnectedPlayerObject OwningPlayer { get; set; }
	public override EElementType ElementType() { return EElementType.Character; }
	public ZS_PlayerBodyInfo BodyInfoPrefab { get { return bodyInfoPrefab; } }
	public ZS_PlayerBodyInfo BodyInfo { get { return bodyInfo; } }
	public AnimatorEvents AnimatorEvents { get { return animatorEvents; } }
	public bool CanBeElectrocuted { get { return electrocutionInfo.canBeElectrocuted; } }
	public ZS_Vector3 WeaponTarget { get; private set; }
	public bool WeaponTargetSet { get; private set; }
	public Collider NavigationCollider { get { return navigationCollider; } }
	public ECharacterType CharacterType { get { return characterType; } }
	#endregion

	private static AnimatorVariable kAnimatorCanBeElectrocuted = "CanBeElectrocuted";
	public static AnimatorVariable kAnimatorBeingElectrocuted = "BeingElectrocuted";

	private ZS_AnimationCharacterReceiver characterReceiver;
	[SerializeField]
	private bool movementControlledByRootMotion = false;

	[SerializeField][ReadOnly]
	private ZS_PlayerBodyInfo bodyInfoPrefab;
	[SerializeField][ReadOnly]
	private ZS_PlayerBodyInfo bodyInfo;
	public CallbackSystem<ZS_IOnPlayerBodyChanged> OnPlayerBodyChanged;

	[SerializeField]
	private AnimatorEvents animatorEvents = null;

	[SerializeField]
	private ElectrocutionInfo electrocutionInfo;

	[SerializeField]
	private bool doSweepTest = false;
	[SerializeField]
	private UnityEngine.CapsuleCollider navigationCollider;

	private ZS_Vector2 currentAnimationVector;
	private ZS_Vector2 currentMovementVector;

	private float currentLookingAngle;
	[SerializeField]
	private ECharacterType characterType;

	[SerializeField]
	private float characterHeight = 2.0f;

	[SerializeField][ReadOnly]
	private bool isBodyElectrocutable;

	/// <summary>
	/// A rigidbody max angular velocity of 0 stops physics from spinning the character, and
	/// FixedUpdate also removes pitch and roll.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (faction == null)
		{
			faction = GetComponent<ZS_Faction>();
		}

		//Get Components
		GetComponent(out faction);
		GetComponent(out rigidbody);
		rigidbody.maxAngularVelocity = 0.0f;

		GetComponentInChildren(ref characterReceiver);

		//Get the AnimatorEvents if it hasn't been set already
		if (animatorEvents == null)
		{
			GetComponentInChildren(ref animatorEvents);
		}

		// Incoming SetHealth messages for this instance are routed to OnMessage.
		Register<SetHealthMessage>(EInstancedGameMessages.SetHealth, OnMessage);

		// Only a body already set on the object is announced here; the initial-state callback is
		// stored first, then current listeners are called through a pooled helper that is released
		// right after.
		if (bodyInfo != null)
		{
			OnPlayerBodyChanged.SetInitialState((callback) =>
			{
				callback.OnPlayerBodyChanged(this, bodyInfo);
			});

			if (OnPlayerBodyChanged.ShouldCall())
			{
				var helper = ObjectPoolingSystem.GetInstance<ZS_OnPlayerBodyChangedHelper>();
				helper.Update(this, bodyInfo);
				OnPlayerBodyChanged.Call(helper);
				helper.Release();
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		Health.OnHealthChanged.Register(this);
		ZS_CharacterManager.RegisterCharacter(this);

		if (EffectsManager != null)
		{
			EffectsManager.RegisterReceiver<ZS_IEffect_SlowDown>(this);
		}

		// Electrocution state is reset on every enable, and the animator's CanBeElectrocuted comes
		// from isBodyElectrocutable, which CreateBody sets.
		electrocutionInfo.ElectrocuteUntil = 0.0f;
		if (AnimatorEvents != null)
		{
			AnimatorEvents.SetBool(kAnimatorBeingElectrocuted, false);
			AnimatorEvents.SetBool(kAnimatorCanBeElectrocuted, isBodyElectrocutable);
		}

		// Modifiers from before a disable are dropped; a later Terminate on one of them removes
		// nothing but still notifies listeners.
		speedModifiers.Clear();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		ZS_CharacterManager.UnregisterCharacter(this);
		Health.OnHealthChanged.Unregister(this);

		if (EffectsManager != null)
		{
			EffectsManager.UnregisterReceiver<ZS_IEffect_SlowDown>(this);
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.1f);
		Gizmos.DrawCube(TargetPoint, new Vector3(1.0f, 0.1f, 1.0f));

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		Gizmos.DrawCube(HeightLimit, new Vector3(1.0f, 0.1f, 1.0f));
	}

	/// <summary>
	/// Keeps the character upright by zeroing pitch and roll each physics step while keeping yaw.
	/// </summary>
	protected void FixedUpdate()
	{
		Transform cachedTransform = transform;

		Vector3 newTransform = cachedTransform.localEulerAngles;
		newTransform.x = 0.0f;
		newTransform.z = 0.0f;

		cachedTransform.localEulerAngles = newTransform;
	}

	/// <summary>
	/// Runs the start, virtual and end stages in that order; subclasses extend OnInitialise, and
	/// its base invokes OnInitialiseCallback.
	/// </summary>
	public void Initialise()
	{
		OnInitialiseStart();
		OnInitialise();
		OnInitialiseEnd();
	}

	private void OnInitialiseStart()
	{

	}

	protected virtual void OnInitialise()
	{
		OnInitialiseCallback.Invoke();
	}

	private void OnInitialiseEnd()
	{
		if (PassRootMotion != null)
		{
			// Root-motion passing is enabled only when Owner is current or invalid.
			PassRootMotion.ShouldEnable(Owner.IsCurrent || Owner.IsInvalid);
		}
	}

	/// <summary>
	/// Sends this character's current health and armour to one player in a pooled SetHealthMessage.
	/// </summary>
	public void UpdateInitialState(PlayerIdentity playerIdentity)
	{
		var health = Health;

		var message = ObjectPoolingSystem.GetInstance<SetHealthMessage>();
		message.Set(health.Health, health.Armour);

		SendNetworkMessage(playerIdentity, message);
	}

	private void OnMessage(SetHealthMessage message)
	{
		Health.SetCurrentHealth(message.CurrentHealth, message.CurrentArmour);
	}

	/// <summary>
	/// Product of all modifiers, 1 when the list is empty; 0.5 and 0.8 give 0.4, and a modifier
	/// added twice counts twice.
	/// </summary>
	public float SpeedModifier()
	{
		float modifier = 1.0f;

		foreach (var a in speedModifiers)
		{
			modifier *= a.Modifier;
		}

		return modifier;
	}

	/// <summary>
	/// Needs a ZS_CreatePlayerBody in the children; the gun holder it returns is passed on to the
	/// item selector so weapons attach to the new body.
	/// </summary>
	public void CreateBody(ZS_PlayerBodyInfo bodyPrefab)
	{
		ZS_CreatePlayerBody playerBody = GetComponentInChildren<ZS_CreatePlayerBody>();
		
		Transform gunHolder;
		bodyInfoPrefab = bodyPrefab;
		bodyInfo = playerBody.CreateBody(bodyPrefab, out gunHolder);

		if (itemSelection != null)
		{
			itemSelection.GunHolderTransform = gunHolder;
		}

		OnPlayerBodyChanged.SetInitialState((callback) =>
		{
			callback.OnPlayerBodyChanged(this, bodyInfo);
		});

		if (OnPlayerBodyChanged.ShouldCall())
		{
			var helper = ObjectPoolingSystem.GetInstance<ZS_OnPlayerBodyChangedHelper>();
			helper.Update(this, bodyInfo);
			OnPlayerBodyChanged.Call(helper);
			helper.Release();
		}

		// Copies canBeElectrocuted into isBodyElectrocutable so OnEnable can restore the animator
		// flag later; AnimatorEvents must be set here.
		AnimatorEvents.SetBool(kAnimatorCanBeElectrocuted, isBodyElectrocutable = electrocutionInfo.canBeElectrocuted);
	}

	/// <summary>
	/// Each call replaces the end time; only the first, seen through the 0 sentinel, starts the
	/// coroutine. At time 10 with length 3 the end is 13, and a call at 12 with length 3 moves it
	/// to 15 with one coroutine still running.
	/// </summary>
	public void Electrocute(float electrocutionLength)
	{
		bool doElectrocute = electrocutionInfo.ElectrocuteUntil == 0.0f;

		electrocutionInfo.ElectrocuteUntil = Time.time + electrocutionLength;

		if (doElectrocute)
		{
			AnimatorEvents.SetBool(kAnimatorBeingElectrocuted, true);
			StartCoroutine(ElectrocutionCheck());
		}
	}

	/// <summary>
	/// Polls once per frame until the current end time has passed, then clears the sentinel and
	/// animator flag so the next Electrocute starts a new check.
	/// </summary>
	private IEnumerator ElectrocutionCheck()
	{
		while ( Time.time <= electrocutionInfo.ElectrocuteUntil)
		{
			yield return null;
		}

		electrocutionInfo.ElectrocuteUntil = 0.0f;
		AnimatorEvents.SetBool(kAnimatorBeingElectrocuted, false);
	}

	/// <summary>
	/// Eases the stored yaw toward the vector's angle; LerpAngle takes the short way round, and
	/// with dampness 0.1 at 60 fps each call covers about a sixth of the gap. Only yaw is written,
	/// from currentLookingAngle, so a yaw set elsewhere is overwritten.
	/// </summary>
	public void RotateTowards(ZS_Vector2 vector)
	{
		float angle = ZS_Utilities.CalculateAngleDegAdjusted(vector);

		currentLookingAngle = Mathf.LerpAngle(currentLookingAngle, angle, Time.deltaTime / rotationDampness);

		Transform transform = this.transform;
		ZS_Vector3 euler = transform.eulerAngles;
		euler.y = currentLookingAngle;
		transform.eulerAngles = euler;
	}

	/// <summary>
	/// Uses one vector for both animation and movement; the default speed of 0 means no
	/// translation.
	/// </summary>
	public ZS_Vector3 MovePlayer(ZS_Vector2 vector, float speed = 0.0f, bool rotateTowards = true, bool updateAnimator = false)
	{
		return MovePlayer(vector, vector, speed, rotateTowards, updateAnimator);
	}

	/// <summary>
	/// Both smoothed vectors ease toward the target times SpeedModifier at rate deltaTime /
	/// movementDampness.
	/// </summary>
	public ZS_Vector3 MovePlayer(ZS_Vector2 animationVector, ZS_Vector2 movementVector, float speed, bool rotateTowards = true, bool updateAnimator = false)
	{
		// With the default dampness of 0.1 the snap threshold is 0.05.
		float minMagnitude = (movementDampness * 0.5f);
		float deltaTime = Time.deltaTime;

		currentMovementVector.Lerp(movementVector * SpeedModifier(), deltaTime / movementDampness);
		currentAnimationVector.Lerp(animationVector * SpeedModifier(), deltaTime / movementDampness);
		
		float magnitude = currentAnimationVector.magnitude;

		// Snaps to rest once input is zero and the smoothed animation vector is small, so easing
		// does not trail off forever.
		if (magnitude <= minMagnitude && animationVector.sqrMagnitude <= 0.0f)
		{
			currentMovementVector = currentAnimationVector = new ZS_Vector2(0.0f, 0.0f);
			magnitude = 0.0f;
		}

		if (rotateTowards && currentAnimationVector.sqrMagnitude > 0.0f)
		{
			RotateTowards(currentAnimationVector);
		}

		// Builds the animator vector relative to facing by rotating up by the gap between facing
		// and movement angles; moving straight ahead gives (0,1) times magnitude, and at rest both
		// angles match and magnitude is 0, giving zero.
		if (updateAnimator)
		{
			Transform trans = transform;

			float charAngle = ZS_Utilities.CalculateAngleDegAdjusted(new ZS_Vector2(trans.forward.x, trans.forward.z));
			float movDir = ((magnitude == 0.0f) ? charAngle : ZS_Utilities.CalculateAngleDegAdjusted(currentAnimationVector));

			ZS_Vector2 animatorVector = ZS_Utilities.RotateVectorDeg(Vector2.up, charAngle - movDir);
			SetMovementAnimationValues(animatorVector * magnitude, 0.0f, 0.0f);
		}

		// Under root motion the transform is not moved here and zero is returned; otherwise the
		// step is smoothed vector times speed times deltaTime.
		if (!movementControlledByRootMotion)
		{
			return MovePlayerDistance(currentMovementVector * speed * deltaTime);
		}

		return ZS_Vector3.zero;
	}

	/// <summary>
	/// Clears velocities whether enabling or disabling, so no old motion resumes.
	/// </summary>
	public void EnablePhysics(bool isEnabled)
	{
		rigidbody.detectCollisions = isEnabled;

		rigidbody.angularVelocity = ZS_Vector3.zero;
		rigidbody.velocity = ZS_Vector3.zero;
	}

	protected ZS_Vector3 MovePlayerDistance(ZS_Vector2 vector)
	{
		return MovePlayerAboslute(vector);
	}

	/// <summary>
	/// Maps the 2D delta onto the ground plane, x to x and y to z, and takes y from terrain height
	/// at the new spot. It returns the unchanged position while an electrocutable character is
	/// being electrocuted or when the delta is zero.
	/// </summary>
	public ZS_Vector3 MovePlayerAboslute(ZS_Vector2 delta)
	{
		Transform trans = this.transform;
		Vector3 v3 = trans.localPosition;

		if (electrocutionInfo.canBeElectrocuted && AnimatorEvents.GetBool(kAnimatorBeingElectrocuted) )
		{
			return v3;
		}

		if ( delta.sqrMagnitude <= 0.0f)
		{
			return v3;
		}

		var newPosition = new ZS_Vector3(v3.x + delta.x, 0.0f, v3.z + delta.y);

		float y = GetHeightAtPosition(newPosition.x, newPosition.z);
		newPosition.y = y;

		//Perform a sweep and check for collision
		if (doSweepTest)
		{
			var layer = ZS_GameUtilities.GetLayerNavigationCollision();

			var colliders = ObjectPoolingSystem.GetInstance<ZS_ColliderCache>();
			var colliderCount = PhysicsWrapper.OverlapCapsuleNonAlloc(navigationCollider, (Vector3)newPosition, colliders.colliders, layer);

			if (colliderCount > 0)
			{
				var quaternion = trans.rotation;
				for (int i = 0; i < colliderCount; ++i)
				{
					var col = colliders.colliders[i];

					if (col.attachedRigidbody != null && col.attachedRigidbody.GetComponent<ZS_BuildingBase>() )
					{
						continue;
					}

					Transform colTransform = col.transform;

					Vector3 direction;
					float distance;

					if (Physics.ComputePenetration(navigationCollider, newPosition, quaternion, col, colTransform.position, colTransform.rotation, out direction, out distance))
					{
						var deltaV = direction * distance;

						newPosition += deltaV;
					}
				}
			}

			colliders.Release();
		}

		trans.localPosition = newPosition;

		return newPosition;
	}

	/// <summary>
	/// World-space shift with no terrain snap, sweep or electrocution check; MovePlayerTo below
	/// likewise sets the position directly.
	/// </summary>
	public ZS_Vector3 MovePlayerRelative(ZS_Vector3 delta)
	{
		Transform trans = this.transform;

		ZS_Vector3 position = trans.position + delta;
		trans.position = position;

		return position;
	}

	public void MovePlayerTo(ZS_Vector3 position)
	{
		transform.position = position;
	}

	public float GetHeightAtPosition(float x, float z)
	{
		return ZS_HeightInformation.Instance.GetTerrainHeightSmooth(x, z);
	}

	/// <summary>
	/// Swaps in a new mass and returns the old one so the caller can put it back.
	/// </summary>
	public float SetWeight(float attackingWeight)
	{
		Rigidbody rb = Rigidbody;
		float previousMass = rb.mass;
		rb.mass = attackingWeight;
		return previousMass;
	}

	/// <summary>
	/// The target is stored and flagged only when a current weapon exists.
	/// </summary>
	public void SetGunTarget(ZS_Vector3 target)
	{
		if (itemSelection)
		{
			var weapon = itemSelection.GetCurrentWeapon();

			if (weapon != null)
			{
				weapon.SetTargetLocation(WeaponTarget = target);
				WeaponTargetSet = true;
			}
		}
	}

	public bool IsCurrentWeaponEquipped()
	{
		return (itemSelection && itemSelection.IsCurrentWeaponEquipped());
	}

	/// <summary>
	/// A dead character may still release a trigger so a held one can be let go; OnCharacterDied
	/// relies on this, and the three other Fire overloads keep the same rule.
	/// </summary>
	public void FirePrimary(ZS_WeaponTrigger.TriggerState triggerState)
	{
		if (itemSelection)
		{
			if (!Health.IsDead || triggerState == ZS_WeaponTrigger.TriggerState.Released)
			{
				itemSelection.FirePrimary(triggerState);
			}
		}
	}

	public void FirePrimary(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
	{
		if (itemSelection)
		{
			if (!Health.IsDead || triggerState == ZS_WeaponTrigger.TriggerState.Released)
			{
				itemSelection.FirePrimary(target, triggerState);
			}
		}
	}

	public void FireSecondary(ZS_WeaponTrigger.TriggerState triggerState)
	{
		if (itemSelection)
		{
			if (!Health.IsDead || triggerState == ZS_WeaponTrigger.TriggerState.Released)
			{
				itemSelection.FireSecondary(triggerState);
			}
		}
	}

	public void FireSecondary(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
	{
		if (itemSelection)
		{
			if (!Health.IsDead || triggerState == ZS_WeaponTrigger.TriggerState.Released)
			{
				itemSelection.FireSecondary(target, triggerState);
			}
		}
	}

	/// <summary>
	/// Dead characters do not update their item.
	/// </summary>
	public void UpdateCurrentItem(ZS_Vector3 worldPositionFrom, ZS_Vector3 worldPositionTo)
	{
		if (itemSelection && !Health.IsDead)
		{
			var item = itemSelection.GetCurrentWeapon();

			if (item)
			{
				item.UpdateItem(worldPositionFrom, worldPositionTo);
			}
		}
	}

	public void Reload()
	{
		if (itemSelection && !Health.IsDead)
		{
			var item = itemSelection.GetCurrentWeapon();
			if (item != null)
			{
				// Logs a warning when the weapon reports it cannot reload; having no weapon logs
				// nothing.
				if (item.CanReload())
				{
					item.Reload();
				}
				else
				{
					Debug.LogWarning("Trying to reload a weapon, but none are equipped", this);
				}
			}
		}
	}

	/// <summary>
	/// Forwards to the protected virtual so subclasses can override the reaction.
	/// </summary>
	void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player,
								ZS_Health targetHealth,
								bool isDead,
								ZS_Vector3 direction,
								float damage,
								float healthFrom,
								float healthTo,
								EDamageType damageType,
								GameObject ownerObject,
								OnHealthChangeInfo info)
	{
		OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);
	}

	protected virtual void OnChangeHealth(ZS_ConnectedPlayerObject player,
										ZS_Health targetHealth,
										bool isDead,
										ZS_Vector3 direction,
										float damage,
										float healthFrom,
										float healthTo,
										EDamageType damageType,
										GameObject ownerObject,
										OnHealthChangeInfo info)
	{
		//Check that we're deadz
		if (isDead && targetHealth.gameObject == this.gameObject)
		{
			// Only a death of this object's own health counts; removed is false, and the killer is
			// the player's identity or the invalid identity when no player is given.
			OnCharacterDied(direction, damageType, new DeathCircumstance(false, ownerObject, player != null ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity));
		}
	}

	/// <summary>
	/// A non-removed death deals infinite damage through Health, leaving death handling to the
	/// health-change path; a removed death is reported directly and the object is destroyed.
	/// </summary>
	public void KillCharacter(ZS_Vector3 direction, DeathCircumstance death)
	{
		if (!death.removed)
		{
			Health.TakeDamage(null, float.PositiveInfinity, direction, EDamageType.Unknown, death.ownerPlayer, EAttackType.Direct, false);
		}
		else
		{
			OnCharacterDied(direction, EDamageType.Unknown, death);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Triggers are released before unequipping; the died callbacks are skipped when
	/// ShouldCallCharacterDied is false.
	/// </summary>
	protected virtual void OnCharacterDied(ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		FirePrimary(ZS_WeaponTrigger.TriggerState.Released);
		FireSecondary(ZS_WeaponTrigger.TriggerState.Released);

		if (itemSelection)
		{
			itemSelection.UnEquip();
		}

		if (ShouldCallCharacterDied && callback_OnCharacterDied.ShouldCall())
		{
			var helper = ObjectPoolingSystem.GetInstance<ZS_IOnCharacterDiedHelper>();
			helper.Update(this, direction, damageType, death);
			callback_OnCharacterDied.Call(helper);
			helper.Release();
		}
	}

	/// <summary>
	/// Raises the died callbacks without ShouldCallCharacterDied and without releasing triggers or
	/// unequipping.
	/// </summary>
	public void NotifyOfCharacterDeath(ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		if (callback_OnCharacterDied.ShouldCall())
		{
			var helper = ObjectPoolingSystem.GetInstance<ZS_IOnCharacterDiedHelper>();
			helper.Update(this, direction, damageType, death);
			callback_OnCharacterDied.Call(helper);
			helper.Release();
		}
	}

	public void ResetComponent()
	{
		Health.SetCurrentHealth(Health.MaxHealth);
	}

	void ZS_IEffect_SlowDown.SpeedModifierFromEffect(ZS_CharacterSlownessModifier modifier)
	{
		AddSpeedModifier(modifier);
	}

	/// <summary>
	/// Removes by reference and notifies listeners even if the modifier was not in the list.
	/// </summary>
	void ZS_IEffect_SlowDown.SpeedModiferFromEffectTerminate(ZS_CharacterSlownessModifier modifier)
	{
		speedModifiers.Remove(modifier);

		if (OnCharacterSpeedModifierChanged.ShouldCall())
		{
			var helper = ObjectPoolingSystem.GetInstance<ZS_OnCharacterSpeedModifierChangedHelper>();
			helper.Update();
			OnCharacterSpeedModifierChanged.Call(helper);
			helper.Release();
		}
	}

	/// <summary>
	/// Duplicates are allowed, and listeners are notified after each add.
	/// </summary>
	public void AddSpeedModifier(ZS_CharacterSlownessModifier modifier)
	{
		speedModifiers.Add(modifier);

		if (OnCharacterSpeedModifierChanged.ShouldCall())
		{
			var helper = ObjectPoolingSystem.GetInstance<ZS_OnCharacterSpeedModifierChangedHelper>();
			helper.Update();
			OnCharacterSpeedModifierChanged.Call(helper);
			helper.Release();
		}
	}

	/// <summary>
	/// The receiver takes dampness before time, so the order is swapped on the way through.
	/// </summary>
	public void SetMovementAnimationValues(float horizontal, float vertical, float time, float dampness = 0.0125f)
	{
		CharacterReceiver.SetMovement(horizontal, vertical, dampness, time);
	}

	public void SetMovementAnimationValues(ZS_Vector2 direction, float time, float dampness = 0.0125f)
	{
		SetMovementAnimationValues(direction.x, direction.y, time, dampness);
	}

	public ZS_Vector2 GetMovementAnimationValues()
	{
		return CharacterReceiver.GetMovement();
	}

	public void ExecuteHealing()
	{
		CharacterReceiver.Trigger_Heal();
	}
}
