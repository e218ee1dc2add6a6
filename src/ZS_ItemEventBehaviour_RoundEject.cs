/*
 * Ejects a spent shell on each Fire event. A pooled physics object appears at the weapon's eject
 * point, turns to face along this object's forward, and is kicked out with an impulse along the
 * eject point's forward.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_RoundEject : ZS_ItemEventBehaviour_Fire
{
    [SerializeField] private ZS_PoolObject bulletPrefab;
    [SerializeField] private float ejectSpeed = 1;
    [SerializeField] private float shellLife = 5;

    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Fire", OnEvent_fire);
        // Pre-fills the pool with a hundred shells.
        ZS_GlobalPoolingSystem.EnsurePrefabs(bulletPrefab, 100);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        ObjectAssigned(bulletPrefab, nameof(bulletPrefab));
    }

    private void OnEvent_fire()
    {
        // A shellLife of zero or less turns ejection off.
        if (shellLife > 0)
        {
            var targetTransform = weapon.BulletEjectConstraintTransform;

            var bullet = ZS_GlobalPoolingSystem.SpawnPrefab(bulletPrefab, null, true);
            bullet.SetLife(shellLife);
            var rb = bullet.GetComponent<Rigidbody>();
            bullet.transform.position = targetTransform.position;
            bullet.transform.rotation = targetTransform.rotation;
            bullet.transform.LookAt(bullet.transform.position + transform.forward, transform.up);
            // Clearing the velocity stops a reused shell from keeping its old motion. The impulse
            // then changes velocity by ejectSpeed divided by mass, so mass 1 with ejectSpeed 1
            // leaves at 1 unit per second.
            rb.velocity = ZS_Vector3.zero;
            rb.AddForce(targetTransform.forward * ejectSpeed, ForceMode.Impulse);
        }
    }
}
