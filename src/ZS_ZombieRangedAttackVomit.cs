/*
 * Ranged zombie attack that spits an acid projectile at a target point. SetTarget stores the
 * target's aim point and turns the zombie toward it, and AttackStart raises the SpecialState
 * animator flag. The animator's DoRangedAttack event plays a random sound, fires when the owner is
 * current, and invokes the done callback. The launch direction comes from the ballistic angle that
 * hits the stored point at the configured speed under the prefab's gravity. Direct attacks take
 * the low arc; otherwise the high arc is used.
 */
using UnityEngine;

public class ZS_ZombieRangedAttackVomit : ZS_ZombieRangedAttack
{
	[SerializeField]
	private Transform projectileStart;

    [SerializeField]
    private DatabaseValueFloat _projectileSpeed;
    [SerializeField]
    private DatabaseValueFloat _damage;
    [SerializeField]
    private DatabaseValueFloat _acidRange;
    [SerializeField]
    private DatabaseValueFloat _duration;

    [Tooltip("true the projectile will act like a rifle, false will act like a mortar")]
    [SerializeField]
    private bool directAttack = true;

    [SerializeField]
	private ZS_BulletOnContactEffectAcid vomitPrefab;

    [SerializeField]
    private AudioCollection attackNoise;
    [SerializeField]
    private AudioSource audioSource;

    private static AnimatorVariable kSpecialState = "SpecialState";
	private static AnimatorVariable kAnimatorAttackIndex = "AttackIndex";

	/// <summary>
	/// Written by SetTarget; FireProjectile aims at whatever point was last stored.
	/// </summary>
	private ZS_Vector3 targetPosition;

    protected override void OnValidate()
    {
        base.OnValidate();

        if (attackNoise != null)
        {
            int length = attackNoise.Length;
        }
    }

    public override void AttackStart(System.Action doneCallback)
	{
		base.AttackStart(doneCallback);
		CharacterControl.AnimatorEvents.SetBool(ref kSpecialState, true);
		attacking = true;
	}

	public override void AttackEnd()
	{
		base.AttackEnd();
		CharacterControl.AnimatorEvents.SetBool(ref kSpecialState, false);
	}

	public override void SetTarget(ZS_CharacterControl target)
	{
		base.SetTarget(target);
		// target must be non-null; its TargetPoint becomes the aim point.
		ZS_Vector3 attackPos = target.TargetPoint;
		targetPosition = attackPos;
		CharacterControl.RotateTowards((attackPos - transform.position).XZ);
	}

    protected override void DoRangedAttack()
    {
        base.DoRangedAttack();

        if (attackNoise != null && attackNoise.Length > 0)
        {
            int soundIndex = RandWrapper.RandomExclusive(0, attackNoise.Length);
            AudioClip clip = attackNoise[soundIndex];
            audioSource.PlayOneShot(clip);
        }

        // The sound and the done callback run on every copy, but the projectile is spawned only
        // when the owner is current.
        if (CharacterControl.Owner.IsCurrent)
        {
            FireProjectile();
        }

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    private void FireProjectile()
    {
        // Gravity comes from the prefab's contact settings, so the computed arc matches the
        // gravity the bullet itself uses.
        ZS_Vector3 firingVector = GetFiringVector(projectileStart.position, targetPosition, _projectileSpeed, vomitPrefab.OnContact.Gravity.magnitude, directAttack);

        ZS_BulletOnContactEffectAcid bullet = (FirePhysicalBullet(vomitPrefab.OnContact, projectileStart.position, firingVector, _projectileSpeed)).GetComponent<ZS_BulletOnContactEffectAcid>();
        // Acid damage is scaled by DamageModifier, the same as the impact damage.
        bullet.SetAcidStats(_acidRange, _duration, _damage * DamageModifier);

        SingletonBase<ZS_RaycastBulletManager>.Instance.Create(vomitPrefab, CharacterControl.Owner, bullet, projectileStart.position);
    }

    private ZS_BulletOnContact FirePhysicalBullet(ZS_BulletOnContact prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity)
    {
        ZS_BulletOnContact bullet = FirePhysicalBulletBase(prefab, from, vector, speed);
        bullet.SetActivationStats(25f, true);
        return bullet;
    }

    private ZS_BulletOnContact FirePhysicalBulletBase(ZS_BulletOnContact prefab, ZS_Vector3 from, ZS_Vector3 vector, float speed = float.PositiveInfinity)
    {
        // PositiveInfinity is the parameter default and means "use the serialized projectile
        // speed".
        if (speed == float.PositiveInfinity)
        {
            speed = _projectileSpeed;
        }

        ZS_BulletOnContact bullet = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_BulletOnContact>(prefab, from);
        // Every zombie collider is set to ignore every bullet collider, so the projectile cannot
        // hit its own shooter.
        Collider[] colliders = CharacterControl.GetComponentsInChildren<Collider>();
        Collider[] bulletColliders = bullet.GetComponentsInChildren<Collider>();

        foreach (Collider collider in colliders)
        {
            foreach (Collider contactCollider in bulletColliders)
            {
                Physics.IgnoreCollision(collider, contactCollider);
            }
        }

        bullet.FirePhyisical(null, CharacterControl.gameObject, vector, _damage * DamageModifier, speed);

        return bullet;
    }

    public static ZS_Vector3 GetFiringVector(ZS_Vector3 startPoint, ZS_Vector3 endPoint, float speed, float gravity, bool directFire)
    {
        ZS_Vector3 horiz = endPoint - startPoint;
        horiz.y = 0f;
        horiz.Normalize();

        float angleInRad = CalculateProjectileFiringSolution((Vector3)startPoint, (Vector3)endPoint, speed, gravity, directFire);
        float angleInDegress;
        // NaN comes from a negative value under the square root when the target is out of reach;
        // 45 degrees is then used, the farthest-reaching angle on level ground.
        if (float.IsNaN(angleInRad))
        {
            angleInDegress = 45f;
        }
        else
        {
            angleInDegress = Mathf.Rad2Deg * angleInRad;
        }

        // The cross product is horizontal and perpendicular to horiz; rotating horiz about it by a
        // positive angle tilts it upward, giving the unit firing direction.
        Vector3 crossVector = Vector3.Cross(horiz, Vector3.up);

        Quaternion transformationRotation = Quaternion.AngleAxis(angleInDegress, crossVector);
        ZS_Vector3 firingVector = transformationRotation * horiz;
        return firingVector;
    }

    private static float CalculateProjectileFiringSolution(ZS_Vector3 startPoint, ZS_Vector3 endPoint, float speed, float gravity, bool directFire)
    {
        Vector3 xzStartPoint = (Vector3)startPoint;
        Vector3 xzEndPoint = (Vector3)endPoint;

        // yDelta is the target height relative to the start, taken before both heights are cleared.
        float yDelta = xzEndPoint.y - xzStartPoint.y;

        xzStartPoint.y = xzEndPoint.y = 0f;

        float xzDelta = (xzStartPoint - xzEndPoint).magnitude;

        float velocitySquared = speed * speed;
        float gravityInv = gravity;

        // Projectile angle formula tan = (v² ± sqrt(v⁴ - g(g x² + 2 y v²))) / (g x). Example: v
        // 10, g 10, x 10, y 0 gives inner 0 and tan 1, so both arcs are 45 degrees at maximum
        // range.
        float inner = velocitySquared * velocitySquared - gravityInv * (gravityInv * (xzDelta * xzDelta) + 2f * yDelta * (velocitySquared));

        inner = Mathf.Sqrt(inner);

        if (directFire)
        {
            // The minus root gives the flatter, lower arc; the plus root below gives the lobbed
            // one.
            return Mathf.Atan((velocitySquared - inner) / (gravityInv * xzDelta));
        }

        return Mathf.Atan((velocitySquared + inner) / (gravityInv * xzDelta));
    }
}
