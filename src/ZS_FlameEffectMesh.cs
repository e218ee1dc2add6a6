/*
 * A flame point that spawns one pooled particle system parented to itself. The system is shaped to
 * the skinned mesh renderer if there is one, otherwise to a plain mesh renderer. Pausing gives the
 * system five more seconds of life and lets go of it; stopping kills it at once. In both cases the
 * next start spawns a new one.
 */
using UnityEngine;

public class ZS_FlameEffectMesh : ZS_MonoBehaviour, ZS_IFlameEffectPoint
{
    SkinnedMeshRenderer skinnedMeshRenderer;
    MeshRenderer meshRenderer;
    ZS_PooledParticleSystem spawnedParticleSystem;

    protected void Awake()
    {
        // The plain mesh renderer is looked up only when no skinned one was found.
        if (!GetComponent(out skinnedMeshRenderer))
        {
            GetComponent(out meshRenderer);
        }
    }

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
    }

    void ZS_IFlameEffectPoint.StartFlames(ZS_PooledParticleSystem prefab)
    {
        // A start while a system is already held does nothing.
        if (spawnedParticleSystem == null)
        {
            spawnedParticleSystem = ZS_GlobalPoolingSystem.SpawnPrefab(prefab, transform);
            spawnedParticleSystem.transform.position = transform.position;
            if (skinnedMeshRenderer != null)
            {
                // The skinned renderer takes precedence; with neither renderer present, the system
                // keeps its prefab shape.
                spawnedParticleSystem.SetShape(skinnedMeshRenderer);
            }
            else if (meshRenderer)
            {
                spawnedParticleSystem.SetShape(meshRenderer);
            }
        }
    }

    void ZS_IFlameEffectPoint.PauseFlames()
    {
        if (spawnedParticleSystem != null)
        {
            spawnedParticleSystem.SetLife(5f);
            spawnedParticleSystem = null;
        }
    }

    void ZS_IFlameEffectPoint.StopFlames()
    {
        if (spawnedParticleSystem != null)
        {
            spawnedParticleSystem.Kill();
            spawnedParticleSystem = null;
        }
    }
}
