/*
 * Spawns a pooled muzzle-flash particle system at the gun barrel on every Fire event and keeps it
 * alive for its own duration. It rescales the flash so its world size matches the prefab's,
 * whatever the barrel's scale.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_Flash : ZS_ItemEventBehaviour_Fire
{
    [SerializeField] private ZS_PooledParticleSystem flashPrefab;

    public ZS_PooledParticleSystem FlashPrefab => flashPrefab;

    protected override void Awake()
    {
        base.Awake();

        // Pre-fills the pool with two flashes.
        ZS_GlobalPoolingSystem.EnsurePrefabs(FlashPrefab, 2);

        ListenForEvents("Fire", OnEvent_fire);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void OnEvent_fire()
    {
        var p = FlashPrefab;
        var best = ZS_GlobalPoolingSystem.SpawnPrefab(p, Vector3.zero, Quaternion.identity,
            weapon.GunBarrelConstraintTransform.transform, true);
        best.SetLife(best.GetDuration());
        SetLossyScale(best.transform, p.transform.lossyScale);
    }

    /// <summary>
    /// Sets localScale so that the resulting world scale equals the requested one. It measures the
    /// parents' contribution with localScale set to one, then divides by it, so a barrel world
    /// scale of 2 and a wanted scale of 1 gives a local scale of 0.5. A NaN component keeps that
    /// axis's previous local scale.
    /// </summary>
    public static void SetLossyScale(Transform transform, Vector3 scale)
    {
        var localScale = transform.localScale;
        transform.localScale = Vector3.one;
        var lossyScale = transform.lossyScale;
        transform.localScale = new Vector3(
            float.IsNaN(scale.x) ? localScale.x : scale.x / lossyScale.x,
            float.IsNaN(scale.y) ? localScale.y : scale.y / lossyScale.y,
            float.IsNaN(scale.z) ? localScale.z : scale.z / lossyScale.z
        );
    }
}
