/*
 * A throwable item that, when used, fires a physical bullet from its own position toward the
 * target with an upward tilt. It then gives the bullet its explosion stats and registers it with
 * the raycast bullet manager.
 */
using UnityEngine;

public sealed class ZS_ExplodeableItem : ZS_ThrowableItem
{
    [SerializeField] private ZS_BulletOnContactEffectExplosion explosionPrefab;
    [SerializeField] private float blastRadius;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnUse(ZS_Vector3 target)
    {
        FireExplosive(OwningPlayer, CharacterControl.gameObject, CharacterControl.GetFaction, transform.position, target);
    }

    public void FireExplosive(ZS_ConnectedPlayerObject player, GameObject owner, ZS_EFaction faction, ZS_Vector3 from, ZS_Vector3 to)
    {
        var direction = (to - from);
        var normalizedDirection = direction.normalized;

        float blendHeight = 1;
        // Adding 1 on Y to a unit vector and normalizing again tilts the throw upward, so a flat
        // (1,0,0) becomes (1,1,0)/√2, a 45° launch.
        normalizedDirection += new ZS_Vector3(0, blendHeight, 0);
        normalizedDirection.Normalize();

        // The inherited helper spawns the prefab's OnContact bullet and sets its detonation
        // settings; the explosion component is then read from the spawned object.
        var explosive = FirePhysicalBullet(player, explosionPrefab.OnContact, from, normalizedDirection, bulletSpeed)
            .GetComponent<ZS_BulletOnContactEffectExplosion>();
        explosive.SetExplosiveStats(blastRadius, faction, owner);

        ZS_RaycastBulletManager.Instance.Create(explosionPrefab, player.PlayerIdentity, explosive, from);
    }
}
