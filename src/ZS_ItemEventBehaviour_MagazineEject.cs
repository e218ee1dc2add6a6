/*
 * Drops a pooled magazine object at the weapon's eject point on each Reload event, matching that
 * point's position and rotation. The magazine is given a life of five seconds.
 */
using UnityEngine;

public class ZS_ItemEventBehaviour_MagazineEject : ZS_ItemEventBehaviour_Reload
{
    [SerializeField] private ZS_PoolObject magazinePrefab;

    private const float magazineLife = 5;

    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Reload", OnEvent_reload);
        // Pre-fills the pool with ten magazines.
        ZS_GlobalPoolingSystem.EnsurePrefabs(magazinePrefab, 10);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        ObjectAssigned(magazinePrefab, nameof(magazinePrefab));
    }

    private void OnEvent_reload()
    {
        var targetPos = weapon.MagazineEjectConstraint;
        var magazine = ZS_GlobalPoolingSystem.SpawnPrefab(magazinePrefab, null, true);
        magazine.SetLife(magazineLife);
        magazine.transform.position = targetPos.position;
        magazine.transform.rotation = targetPos.rotation;
    }
}
