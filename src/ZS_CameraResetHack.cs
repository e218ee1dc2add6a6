/*
 * Exposes a serialized starting camera Transform and logs a warning on Awake, with itself as the
 * log context.
 */
using UnityEngine;

public class ZS_CameraResetHack : ZS_MonoBehaviour
{
    [SerializeField]
    private Transform startingCameraPosition = null;

    protected void Awake()
    {
        Debug.LogWarning("NotImplemented", this);
    }
}
