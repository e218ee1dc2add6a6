/*
 * Fires hitscan bullets. Each shot sends a pooled ZS_RaycastBullet along a ray, with damage,
 * range, penetration and colour taken from the weapon level and the owner's skills. Two fractional
 * counters decide which shots draw a visible tracer and which draw a hit effect, so these can be
 * thinned out. Each shot records a gun-shot statistic and raises the shot callback. When connected
 * to a match and the raycast returns a distance, a fake bullet of that length is sent through
 * ZS_RaycastBulletManager.
 */
using UnityEngine;

public class ZS_WeaponBallisticsRaycast : ZS_WeaponBalistics
{
    [SerializeField]
    private DatabaseValueInt                        penetrateCount;

    [Tooltip("The damage will be reduced to <penetrationReduction>% of <shotDamage>")]
    [SerializeField]
    private DatabaseValueFloat                      penetrationReduction;

    [SerializeField]
    private ZS_RaycastBullet                        bulletPrefab;

    [SerializeField]
    private DatabaseValuesColour                    colours;

    [SerializeField]
    private ZS_Skill_IncreaseHelper                 skillPenetrationCount = new ZS_Skill_IncreaseHelper(true, 0);

    [SerializeField]
    private Color                                   overrideColour;
    [SerializeField]
    private float                                   produceVisibleBulletEvery = 1.0f;
    [SerializeField]
    private float                                   produceVisibleHitEvery = 1.0f;
    [SerializeField]
    private ZS_Skill_EnabledHelper                  skillOverrideColour = new ZS_Skill_EnabledHelper(false);

    private float                               visibleBulletCounter;
    private float                               visibleHitCounter;

    /// <summary>
    /// The total amount of penetrations the bullet will have. Includes Player Stats!
    ///  Player Stat = 0: the bullet will hit 1 target
    ///  Player Stat = 2: the bullet will hit 3 targets
    /// </summary>
    public                                          uint            PenetrationCount()
    {
        // The database count plus the owner's skill bonus rounded to the nearest integer; a base
        // of 1 and a bonus of 1.6 give 3.
        return (uint)(penetrateCount + Mathf.RoundToInt(skillPenetrationCount.Value(WeaponInterface.OwnerIdenty)));
    }

    /// <summary>
    /// Colour is looked up by the current weapon level.
    /// </summary>
    public Color BulletColour { get { return colours[WeaponInterface.Level]; } }
    public ZS_RaycastBullet BulletPrefab { get { return this.bulletPrefab; } }

    protected void Awake()
    {
        ZS_GlobalPoolingSystem.EnsurePrefabs(BulletPrefab, 2);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnInitialise()
    {
        base.OnInitialise();        
        ZS_GlobalPoolingSystem.EnsurePrefabs(BulletPrefab, 20);
    }

    public override void Fire(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, ZS_Vector3 direction, bool distributeReward = false)
    {
        // Recoil is applied before firing and increased afterwards, so this shot uses the recoil
        // as it stood before it.
        direction = Recoil.Recoil(direction);
        FireRaytraceDirection(player, owner, faction, from, from + direction, distributeReward);
        Recoil.IncreaseRecoil();
    }

    protected void FireRaytraceDirection(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to, bool distributeReward = false)
    {
        // Each call adds 1/every to each counter. With produceVisibleBulletEvery set to 3, the
        // counter goes 1/3, 2/3, then 1, so every third shot draws a tracer.
        visibleBulletCounter += 1.0f / produceVisibleBulletEvery;
        visibleHitCounter += 1.0f / produceVisibleHitEvery;

        var weapon = Weapon;
        if (weapon != null)
        {
            var character = weapon.CharacterControl;

            if (character != null)
            {
                ZS_StatisticTracker.Instance.AddStatistic(character.Owner, kStat_GunShot, 1);
            }
        }

		// Unlike the statistic, the callback also requires a weapon; the pooled helper is released
		// right after the callback.
		if (GlobalCallbackSystem.ShouldCall<ZS_IOnShotGun>() && weapon != null)
        {
			var helper = ObjectPoolingSystem.GetInstance<ZS_IOnShotGunHelper>();
			helper.Update (weapon);
			GlobalCallbackSystem.CallCallback<ZS_IOnShotGun> (helper);
            helper.Release();
		}

        // Draw flags are decided before the counters are reduced, so the shot that reaches 1 is
        // the one that draws.
        var drawHit = visibleHitCounter >= 1.0f;
        var drawBullet = visibleBulletCounter >= 1.0f;
        // A counter of exactly 1 is reset to 0 directly; any other value is passed through
        // WrapNumber with the range 0 to 1.
        if (visibleBulletCounter == 1.0f)
        {
            visibleBulletCounter = 0.0f;
        }
        else
        {
            visibleBulletCounter = visibleBulletCounter.WrapNumber(0.0f, 1.0f);
        }
        if (visibleHitCounter == 1.0f)
        {
            visibleHitCounter = 0.0f;
        }
        else
        {
            visibleHitCounter = visibleHitCounter.WrapNumber(0.0f, 1.0f);
        }

        var level = WeaponInterface.Level;
        // The override colour is used only when the owner has the colour skill; with no player,
        // the invalid identity is queried.
        var colour = skillOverrideColour.Value((player != null ? player.Owner : PlayerIdentity.kInvalidPlayerIdentity), false) ? overrideColour : BulletColour;
        var bullet = ZS_GameUtilities.ShootSmallBulletRayCast<ZS_RaycastBullet>(BulletPrefab);

        // These fallback values apply when a lookup below throws a NullReferenceException: 100
        // damage, 50 range, no penetration and no boss damage.
        float dmg = 100.0f;
        float range = 50.0f;
        var penetration = 0u;
        var damageToBosses = 0f;
        // Each lookup has its own try, so one failure keeps the other results; the exception is
        // logged and the shot still fires.
        try
        {
            dmg = DamageWithCritDamage(level);
        }
        catch (System.NullReferenceException e)
        {
            DebugWrapper.LogException( "get_Cooldown error - 0 - " + e, this, DebugWrapper.ErrorSeverity.Normal);
        }
        try
        {
            range = Range(level);
        }
        catch (System.NullReferenceException e)
        {
            DebugWrapper.LogException( "get_Cooldown error - 1 - " + e, this, DebugWrapper.ErrorSeverity.Normal);
        }
        try
        {
            penetration = PenetrationCount();
        }
        catch (System.NullReferenceException e)
        {
            DebugWrapper.LogException( "get_Cooldown error - 2 - " + e, this, DebugWrapper.ErrorSeverity.Normal);
        }
        try
        {
            damageToBosses = DamageToBosses();
        }
        catch (System.NullReferenceException e)
        {
            DebugWrapper.LogException( "get_Cooldown error - 3 - " + e, this, DebugWrapper.ErrorSeverity.Normal);
        }
        // The raycast returns a distance, and only a value of 0 or more leads to the networked
        // tracer below.
        float dist = bullet.FireRaycast(
            player,
            owner,
            faction,
            from,
            to,
            dmg,
            range,
            penetration,
            penetrationReduction,
            colour,
            drawBullet,
            drawHit,
            distributeReward,
            damageToBosses
            );

        // The fake bullet runs from the muzzle along the shot direction for the returned distance,
        // so a hit at 20 units gives a 20-unit tracer.
        if (dist >= 0.0f && Platform.Matchmaking.IsConnected)
        {
            ZS_RaycastBulletManager.Instance.FireFakeBullet(BulletPrefab, from, from + (to - from).normalized * dist, colour);
        }
    }
}
