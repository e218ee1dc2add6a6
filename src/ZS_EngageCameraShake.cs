/*
 * Shakes the camera around this object's position; strength scales the configured magnitude, and
 * the context-menu overload uses a strength of 1.
 */
using UnityEngine;

using ZS;

public class ZS_EngageCameraShake : MonoBehaviour
{
    [SerializeField]
    float magnitude = 1f;
    [SerializeField]
    float range = 1f;
    [SerializeField]
    float duration = 1f;

    [ContextMenu("Engage")]
    public void Engage()
    {
        Engage(1f);
    }

    public void Engage(float strength)
    {
        ZS_CameraShake.ShakeCameraCentre(base.transform.position, magnitude * strength, range, duration, base.gameObject);
    }
}
