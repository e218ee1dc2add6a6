/*
 * Every physics step, pushes every rigidbody in the scene away from this object. The push falls
 * off linearly, from full force at the centre to nothing at totalDistance.
 */
using UnityEngine;

public class ZS_HelicopterWindPush : ZS_MonoBehaviour
{
    public float force;
    public float totalDistance;

    protected void FixedUpdate()
    {
        var rbs = FindObjectsOfType<Rigidbody>();
        foreach(var rb in rbs)
        {
            var dir = rb.transform.position - transform.position;
            float dist = dir.magnitude;

            // Example: dist 5 and totalDistance 10 give mult 0.5. Any dist of 10 or more clamps to
            // 1, so mult is 0 and the body is skipped.
            float mult = 1f - Mathf.Clamp(dist / totalDistance, 0f, 1f);
            if (mult > 0f)
            {
                rb.AddForce(dir.normalized * (mult * force), ForceMode.Force);
            }
        }
    }

    protected void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, totalDistance);
    }
}
