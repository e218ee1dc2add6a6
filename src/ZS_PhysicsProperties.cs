/*
 * Holds per-collider physics data that bullets consult on a hit. This covers the health delegate,
 * faction and effects manager found through cached component lookups, plus the surface type,
 * whether small or large shots can hit the collider, whether each bullet caliber can damage it,
 * and whether friendly fire applies. OnValidate only logs errors in the editor, for a missing
 * surface type, a collider that neither shot size can hit, or a caliber table of the wrong length.
 */
using UnityEngine;

public
class
ZS_PhysicsProperties : ZS_MonoBehaviour {
	[SerializeField, HideInInspector]
	private CachedComponent<ZS_HealthDelegate> health;

	public ZS_HealthDelegate Health {
		get {
			return (this.health.GetComponent);
		}
	}

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_Faction> faction;

	public ZS_Faction Faction {
		get {
			return (this.faction.GetComponent);
		}
	}

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_EffectsManager> effectsManager;

	public ZS_EffectsManager EffectsManager {
		get {
			return (this.effectsManager.GetComponent);
		}
	}

	/// <summary>
	/// Health is looked up with the ThisObject source, and faction and effects manager with the
	/// OwnerObject source.
	/// </summary>
	public ZS_PhysicsProperties() {
		health = new CachedComponent<ZS_HealthDelegate>(this, ESourceOfCachedComponent.ThisObject, false, true, false, false);
		faction = new CachedComponent<ZS_Faction>(this, ESourceOfCachedComponent.OwnerObject, false, true, false, false);
		effectsManager = new CachedComponent<ZS_EffectsManager>(this, ESourceOfCachedComponent.OwnerObject, false, true, false, false);
	}

    [SerializeField]
    private ZS_HitReactionManager.ESurfaceType surfaceType = ZS_HitReactionManager.ESurfaceType.Invalid;

    public ZS_HitReactionManager.ESurfaceType SurfaceType {
        get {
            return (this.surfaceType);
        }
    }

	[System.Serializable]
    public
    struct
    HitProperties {
        public bool canBeHit;
    }

    /// <summary>
    /// hitSmall is read by raycast bullets and by small physical bullets; a false value lets those
    /// shots pass through.
    /// </summary>
    public HitProperties hitSmall;
    public HitProperties hitLarge;

    [System.Serializable]
    private struct
	BulletDamageProps {
		public bool canBeDamaged;

		public
		BulletDamageProps(bool canBeDamaged) {
			this.canBeDamaged = canBeDamaged;
		}
	}

    /// <summary>
    /// One entry per ZS_RaycastBullet.EBulletCaliber value, indexed by the enum's integer; the
    /// three default entries all allow damage.
    /// </summary>
    [SerializeField]
    private BulletDamageProps[] canBeDamaged = new BulletDamageProps[] { new BulletDamageProps(canBeDamaged: true), new BulletDamageProps(canBeDamaged: true), new BulletDamageProps(canBeDamaged: true) };

    [SerializeField]
    private bool friendlyFire = false;

    public bool FriendlyFire {
        get {
            return (this.friendlyFire);
        }
    }

    [SerializeField]
	private bool isImportantCollider = true;

    public bool IsImportantCollider {
        get {
            return (this.isImportantCollider);
        }
    }

    protected override
    void
    OnValidate() {
        base.OnValidate();

        if (surfaceType == ZS_HitReactionManager.ESurfaceType.Invalid) {
            Debug.LogError("You need to specify the collision type fo[r " + this.GetFullName() + "]", this);
        }

        if ((hitSmall.canBeHit == false) && (hitLarge.canBeHit == false)) {
            Debug.LogError("ZS_PhysicsProperties can't actually collide with anything, " + this.GetFullName(), this);
        }

        if (canBeDamaged.Length != EnumHelper<ZS_RaycastBullet.EBulletCaliber>.Count) {
			Debug.LogError(string.Format("canBeDamaged should be the same size as {0} on '{1}'", EnumHelper<ZS_RaycastBullet.EBulletCaliber>.Count, this.GetFullName()), this);
        }
    }

    public
    bool
    CanBeDamagedByBulletCaliber(ZS_RaycastBullet.EBulletCaliber bulletCaliber) {
		int index = (int)bulletCaliber;
        // Out-of-range caliber values clamp to the nearest end of the table; for example, an index
        // of 5 with three entries reads entry 2.
        index = Mathf.Clamp(index, 0, canBeDamaged.Length - 1);

		return (canBeDamaged[index].canBeDamaged);
	}
}
