/*
 * Each frame finds the closest player and turns the distance into a pitch between minPitch and
 * maxPitch, with the percentage clamped. The default distance range runs from 20 down to 1. With
 * no player in range of the lookup, the pitch is set to 0.
 */
using UnityEngine;

/// <summary>
/// Adjust the pitch of a sound depending on the distance from the closest player
/// </summary>
public class ZS_SetPitchForDistance : ZS_MonoBehaviour
{
    [SerializeField] private float minDistance = 20f;
    [SerializeField] private float maxDistance = 1f;

    [SerializeField] private float minPitch = 0.5f;
    [SerializeField] private float maxPitch = 2f;

    [SerializeField] private AnimationCurve pitchCurve;
    [SerializeField] private AudioSource audioSource;
    protected void Update()
    {
        var pos = transform.position;
        var closestPlayer = ZS_PlayerManagerClient.GetClosestPlayer(pos);
        float val = 0.0f;
        if (closestPlayer != null)
        {
            val = UnityUtilities.ApplyPercentage(UnityUtilities.CalculatePercentage((pos - closestPlayer.transform.position).magnitude, minDistance, maxDistance, true), minPitch, maxPitch);
        }

        audioSource.pitch = val;
    }
}
