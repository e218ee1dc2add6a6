/*
 * Test driver that draws lightning along a chain. The chain starts at this object's position and
 * passes through each target in order. Every second Spawn creates a fresh effect for each link,
 * and OnDrawGizmos draws the same chain as lines in the editor.
 */
using UnityEngine;


public class ZS_TestLightning : MonoBehaviour
{
    [SerializeField]
    private ZS_ProEffectLightning   lightning                   = null;

    [SerializeField]
    private Transform[]             targets                     = null;

    private void                    Start()
    {
        StartCoroutine(Spawn());
    }

    protected void                  OnDrawGizmos()
    {
        for (int i = 0; i < targets.Length; ++i)
        {
            Vector3 previousPoint   = i == 0 ? transform.position : targets[i - 1].position;
            Vector3 currentPoint    = targets[i].position;

            Gizmos.DrawLine(previousPoint, currentPoint);
        }
    }

    private System.Collections.IEnumerator   Spawn()
    {
        while(true)
        {
            if (targets != null)
            {
                for (int j = 0; j < targets.Length; ++j)
                {
                    // The first link starts at this transform and each later link starts at the
                    // previous target. So n targets give n links; for example, 3 targets give
                    // origin→A, A→B and B→C.
                    Vector3 previousPoint = j == 0 ? transform.position : targets[j - 1].position;
                    Vector3 currentPoint = targets[j].position;

                    // New effects are parented to this object, and each call creates another
                    // instance.
                    ZS_ProEffectLightning lightningObject = Instantiate(lightning, transform);
                    lightningObject.PerformLightning(previousPoint, currentPoint);
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
