/*
 * On each Fire event, takes a flash from the global pool and lets it live for its own duration. It
 * attaches the flash to the gun barrel with zero local offset and rotation, so it follows the
 * barrel while it plays.
 */
using UnityEngine;

/// <summary>
/// Asignable particle flash prefab, instantiated during muzzle fire
/// </summary>
[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_FlashContinues : ZS_ItemEventBehaviour_Fire
{
    [SerializeField] private ZS_PooledParticleSystem flashPrefab;

    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Fire", OnEvent_fire);
    }

    private void OnEvent_fire()
    {
        var firePrefab = ZS_GlobalPoolingSystem.SpawnPrefab(flashPrefab, null, true);
        firePrefab.SetLife(firePrefab.GetDuration());
        firePrefab.transform.SetParent(weapon.GunBarrelConstraintTransform.transform);
        firePrefab.transform.localPosition = Vector3.zero;
        firePrefab.transform.localRotation = Quaternion.identity;
    }
}
