using UnityEngine;

/// <summary>
/// Receives Unity's collision-enter callback, but the handler body is empty.
/// </summary>
public class ZS_OnCollisionEnter : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
    }
}
