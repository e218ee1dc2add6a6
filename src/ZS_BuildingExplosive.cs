/*
 * Base for buildings that blow up. ExplodeThis spawns an explosion with zero delay through
 * ZS_GameUtilities, using the serialized prefab, damage and radius, plus this building's owning
 * player and faction, with linear damage falloff.
 */
using UnityEngine;

public class ZS_BuildingExplosive : ZS_BuildingBase
{
    [SerializeField]
    private ZS_PooledAudioAndParticleSystem explosionPrefab;
    [SerializeField]
    private DatabaseValueFloat expliosionRadius;
    [SerializeField]
    private DatabaseValueFloat expliosionDamage;
    [SerializeField]
    protected bool friendlyFire;

    protected override void OnInstantiate()
    {
        base.OnInstantiate();
    }

    /// <summary>
    /// owner defaults to null and damageSelf to true; both are passed straight through to the spawn
    /// call.
    /// </summary>
    protected void ExplodeThis(ZS_Vector3 position, GameObject target, GameObject owner = null, bool damageSelf = true)
    {
        ZS_GameUtilities.SpawnExplosionDelayed<ZS_PooledAudioAndParticleSystem>(
            0f,
            true,
            OwningPlayer,
            Faction.Faction,
            this.gameObject,
            target,
            explosionPrefab,
            position,
            expliosionDamage,
            expliosionRadius,
            damageSelf,
            ZS_GameUtilities.FalloffDamageModel.Linear,
            owner
            );
    }
}
