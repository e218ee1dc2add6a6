/*
 * A single-spot flame marker. It draws a red gizmo sphere, and on pause or stop it destroys the
 * game object of its particle system if one is set.
 */
using UnityEngine;

public class ZS_FlameEffectPoint : ZS_MonoBehaviour, ZS_IFlameEffectPoint
{
    ParticleSystem particleSystem;

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
    }

    void ZS_IFlameEffectPoint.StartFlames(ZS_PooledParticleSystem prefab)
    {
    }

    void ZS_IFlameEffectPoint.PauseFlames()
    {
        if(particleSystem != null)
        {
            Destroy(particleSystem.gameObject);
        }
    }

    void ZS_IFlameEffectPoint.StopFlames()
    {
        if (particleSystem != null)
        {
            Destroy(particleSystem.gameObject);
        }
    }
}
