/*
 * A flame point over a four-cornered area. In the editor it draws the corners as spheres and the
 * area as two triangles, p1-p2-p3 and p3-p4-p1. Pausing and stopping both destroy every listed
 * particle system, emptying the list from the front. GetPosition mixes the four corners using
 * three random weights.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_FlameEffectPlane : ZS_MonoBehaviour, ZS_IFlameEffectPoint
{
    [SerializeField]
    Transform p1;
    [SerializeField]
    Transform p2;
    [SerializeField]
    Transform p3;
    [SerializeField]
    Transform p4;
    [SerializeField]
    int maxFlames = 4;

    List<ParticleSystem> particleSystems = new List<ParticleSystem>();

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnDrawGizmosSelected()
    {
        // Nothing is drawn unless all four corners are assigned.
        if (p1 == null || p2 == null || p3 == null || p4 == null)
            return;
        Gizmos.color = Color.blue;
        var drawSphere = new System.Action<Transform>((t) =>
        {
            if (t != null)
                Gizmos.DrawWireSphere(t.position, 0.1f);
        });

        void DrawLines(Transform t1, Transform t2, Transform t3)
        {
            if (t1 != null && t2 != null && t3 != null)
            {
                Vector3 v1 = t2.position;
                Vector3 v2 = t1.position;
                Vector3 v3 = t3.position;

                Gizmos.DrawLine(v2, v1);
                Gizmos.DrawLine(v1, v3);
                Gizmos.DrawLine(v3, v2);
            }
        }
        drawSphere(p1);
        drawSphere(p2);
        drawSphere(p3);
        drawSphere(p4);

        Gizmos.color = Color.red;
        DrawLines(p1, p2, p3);
        DrawLines(p3, p4, p1);
    }

    void ZS_IFlameEffectPoint.StartFlames(ZS_PooledParticleSystem prefab)
    {
    }

    void ZS_IFlameEffectPoint.PauseFlames()
    {
        // Each object is destroyed before its entry is removed, and the loop runs until the list
        // is empty.
        while (particleSystems.Count > 0)
        {
            Destroy(particleSystems[0].gameObject);
            particleSystems.RemoveAt(0);
        }
    }

    void ZS_IFlameEffectPoint.StopFlames()
    {
        while (particleSystems.Count > 0)
        {
            Destroy(particleSystems[0].gameObject);
            particleSystems.RemoveAt(0);
        }
    }

    ZS_Vector3 GetPosition()
    {
        float t = RandWrapper.Random(0f, 1f);
        float t2 = RandWrapper.Random(0f, 1f);
        float t3 = RandWrapper.Random(0f, 1f);

        ZS_Vector3 v1_1 = p1.transform.position * t;
        ZS_Vector3 v2_1 = p2.transform.position * (1f - t);

        ZS_Vector3 v1_2 = p3.transform.position * t2;
        ZS_Vector3 v2_2 = p4.transform.position * (1f - t2);

        // The weights add up to one, so the result stays within the corners' hull; for example,
        // t=t2=t3=0.5 gives the average of all four, and t=1, t3=1 gives p1.
        ZS_Vector3 vLeft = (v1_1 + v2_1) * t3;
        ZS_Vector3 vRight = (v1_2 + v2_2) * (1f - t3);

        return vLeft + vRight;
    }
}
