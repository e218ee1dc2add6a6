/*
 * Works out per-shot damage and range for a weapon level. Damage reads the level's base value from
 * damages, scales it by the owner's skill bonus, floors it, and then applies the berserk
 * multiplier when enabled. The crit path adds a random crit roll and a crit multiplier on top.
 * Fire, PreFire and FireReleased are empty virtual hooks that derived weapons override.
 */
using System;
using UnityEngine;

public class ZS_WeaponBalistics : ZS_WeaponPart
{
    #region Variables
    private float shotDamageModifier = 1f;
    #endregion

    #region Stats
    public const string kStat_GunShot = "gun_shot";
    public const string kStat_ShotHit = "shot_hit";
    #endregion

    #region Serializables
    [SerializeField]
    protected DatabaseValuesFloat damages;
    [SerializeField]
    protected DatabaseValuesFloat distances;
    [SerializeField]
    private ZS_Skill_IncreaseHelper skillIncreaseDamage = new ZS_Skill_IncreaseHelper(true, 1f);
    [SerializeField]
    private ZS_Skill_Increase2Helper skillCritDamage = new ZS_Skill_Increase2Helper(true, 0f, true, 1f);
    [SerializeField]
    private ZS_Skill_IncreaseHelper skillExtraDamageTowardsBosses = new ZS_Skill_IncreaseHelper(true, 1f);
    #endregion
    #region Editor
    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_WeaponRecoilControl> recoil;
    #endregion
    #region References
    protected ZS_WeaponRecoilControl Recoil
    {
        get
        {
            return recoil.GetComponent;
        }
    }
    #endregion

    #region Behaviours
    #region Berserkmode
    private bool berserkModeEnabled;
    private float berserkModeDamage;
    #endregion
    #endregion


    #region Accessors
    public float Damage(int level)
    {
        // Example: base 10 with skill value 1.25 gives 12.5, floored to 12. Berserk 1.5 then makes
        // 18, which is not floored again.
        float damage = Mathf.FloorToInt(damages[level] * skillIncreaseDamage.Value(WeaponInterface.OwnerIdenty));
        if(berserkModeEnabled)
        {
            damage *= berserkModeDamage;
        }
        return damage;
    }

    public float Damage()
    {
        // Uses the weapon's current level.
        return Damage(WeaponInterface.Level);
    }

    /// <summary>
    /// Derived classes can override this to add to single-shot damage. Here it is just
    /// Damage(level).
    /// </summary>
    public virtual float TotalDamage(int level)
    {
        return Damage(level);
    }

    public float Range(int level)
    {
        return distances[level];
    }
    #endregion

    #region Helper functions
    /// <summary>
    /// The multiplier is stored even when enable is false, but it is only applied while enabled.
    /// </summary>
    public void EnableBerserkMode(bool enable, float damage)
    {
        berserkModeEnabled = enable;
        berserkModeDamage = damage;
    }

    public bool ShouldCritDamage()
    {
        float chance = skillCritDamage.Value1(WeaponInterface.OwnerIdenty);
        bool shootCrit = false;
        // A chance of 1 or more always crits, and 0 or less never does. In between, a roll
        // decides: chance 0.25 crits when the roll is at most 0.25.
        if (chance >= 1f)
        {
            shootCrit = true;
        }
        else if (chance > 0f)
        {
            shootCrit = RandWrapper.Random(0f, 1f) <= chance;
        }
        return shootCrit;
    }

    public float DamageWithCritDamage(int level)
    {
        float damage = Damage(level);
        
        // The crit is rolled again on every call, so two calls for the same level can return
        // different damage.
        bool shootCrit = ShouldCritDamage();
        if (shootCrit)
        {
            float critDamageModified = skillCritDamage.Value2(WeaponInterface.OwnerIdenty);
            damage *= critDamageModified;
        }

        return damage;
    }

    protected float DamageToBosses()
    {
        return skillExtraDamageTowardsBosses.Value(WeaponInterface.OwnerIdenty);
    }

    public ZS_WeaponBalistics()
    {
        // Built in the constructor, so the cached lookup exists before any Unity callback reads
        // Recoil.
        recoil = new CachedComponent<ZS_WeaponRecoilControl>(this, ESourceOfCachedComponent.ThisComponent, true, true, false, false);
    }
    #endregion

    #region Overrides
    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public void SetDamageModifier(float damageModifier)
    {
        shotDamageModifier = damageModifier;
    }

    /// <summary>
    /// An empty hook; overrides do the actual firing.
    /// </summary>
    public virtual void Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_Vector3 direction, bool distributeReward = false)
    {

    }

    public virtual void PreFire()
    {

    }

    public virtual void FireReleased()
    {

    }
    #endregion
}
