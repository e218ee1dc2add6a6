/*
 * Throws an area-of-effect projectile. OnUseInitial launches from half a unit above the item
 * toward the target. FireExplosive tilts the aim upward and fires a physical bullet whose contact
 * callback comes from the explosion prefab. It then hands the blast stats to that bullet's AOE
 * component and registers the bullet with the raycast bullet manager.
 */
using System;
using UnityEngine;

public sealed class ZS_AreaOfEffectItem : ZS_ThrowableItem
{
    [SerializeField] private ZS_BulletOnContactEffectAOE explosionPrefab;

    [SerializeField] private float duration = 5f;
    [SerializeField] private float afterBurnDamage = 10f;
    [SerializeField] private float burnFromContact = 0.1f;
    [SerializeField] private float burnAfterContact = 2.0f;

    [SerializeField] private float blastRadius;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnUseInitial(ZS_Vector3 target)
    {
        FireExplosive(OwningPlayer, transform.position + new ZS_Vector3(0.0f, 0.5f, 0.0f), target);
    }

    public void FireExplosive(ZS_ConnectedPlayerObject player, ZS_Vector3 from, ZS_Vector3 to)
    {
        ZS_Vector3 delta = to - from;
        ZS_Vector3 direction = delta.normalized;

        // I normalise, add 1 to the height as I want it to goo high-ish. Then I normalise it.
        direction += new ZS_Vector3(0.0f, 1.0f, 0.0f);
        // For example, a flat aim along x becomes (1,1,0) and normalises to about (0.707,0.707,0),
        // a 45 degree lob, while an aim straight down cancels to a zero vector.
        direction.Normalize();

        var newBullet = FirePhysicalBullet(player, explosionPrefab.OnContact, from, direction, bulletSpeed);
        var newBulletScript = newBullet.GetComponent<ZS_BulletOnContactEffectAOE>();
        // The spawned bullet must carry a ZS_BulletOnContactEffectAOE. Its stats are set after
        // spawning, and the faction comes from this item's character rather than from the player
        // argument.
        newBulletScript.SetExplosiveStats(blastRadius, duration, afterBurnDamage, burnFromContact, burnAfterContact, CharacterControl.GetFaction);

        ZS_RaycastBulletManager.Instance.Create(explosionPrefab, player.PlayerIdentity, newBulletScript, from);
    }
}
