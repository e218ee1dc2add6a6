/*
 * A vomit projectile that arcs under its own downward gravity. On a trigger contact with anything
 * that has physics properties, it leaves a pooled acid cloud at its position and destroys itself.
 * The cloud's size, life, damage per second and fade time come from the serialized fields.
 */
using UnityEngine;
[System.Obsolete("Should migrate over to oncontact system")]
public class ZS_BulletVomit : ZS_BulletPhysical
{
    [SerializeField]
    private float acidSize = 1f;
    [SerializeField]
    private float acidLife = 2f;
    [SerializeField]
    private float damagePerSecond = 1f;
    [SerializeField]
    private ZS_AcidCloud acidCloudPrefab;
    [Tooltip("How long will the effect apply when exiting the cloud")]
    [SerializeField]
    private float fadeTime = 1f;

    protected override void OnTrigger(Collider collision, ZS_PhysicsProperties physicalProperties)
    {
        base.OnTrigger(collision, physicalProperties);

        // Triggers with no physics properties do not stop the vomit; it flies on.
        if (physicalProperties != null)
        {
            CreateAcidCloud();
            // Destroy bullet
            Destroy(gameObject);
        }
    }

    private void CreateAcidCloud()
    {
        ZS_AcidCloud cloud = ZS_GlobalPoolingSystem.SpawnPrefab(acidCloudPrefab, transform.position);
        cloud.Initialise(null, acidSize, acidLife, damagePerSecond, fadeTime);
    }

    public void FireVomit(ZS_CharacterControl owner, ZS_Vector3 direction, float damage, float bulletSpeed, float gravity)
    {
        FirePhyisical(null, owner.gameObject, direction, damage, bulletSpeed, 1f);
        // Gravity is passed as a magnitude and negated here; for example, 9.8 gives the vector (0,
        // -9.8, 0).
        EnableCustomGravity(true, new ZS_Vector3(0f, -gravity, 0f));
    }
}
