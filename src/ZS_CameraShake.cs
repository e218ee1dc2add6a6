using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Offsets the camera randomly by the sum of active shakes; all enabled instances share one static
/// list.
/// </summary>
public class ZS_CameraShake : ZS_MonoBehaviour
{
    struct CurrentShakes
    {
        public float        startTime;
        public float        duration;
        public float        magnitude;
        public GameObject   owner;
    }

    List<CurrentShakes> shakes = new List<CurrentShakes>();
    static List<ZS_CameraShake> shakeList = new List<ZS_CameraShake>();

    protected void OnEnable()
    {
        // add to static list of shakes
        shakeList.Add(this);
    }

    protected void OnDisable()
    {
        shakeList.Remove(this);
    }

    protected void Update()
    {
        // Summed magnitudes are halved, e.g. shakes of 1 and 3 give a range of ±2.
        const float CAMERA_SHAKE_MULTIPLIER = 0.5f;

        float   camX = 0.0f;
        float   camY = 0.0f;
        float   cameraShakeMagnitude;
        float   currentTime = Time.time;

        // remove any shakes which shouldn't be active
        for (int i = 0; i < shakes.Count; i++)
        {
            if (shakes[i].startTime + shakes[i].duration <= currentTime)
            {
                shakes.RemoveAt(i);
                // Step back after removal so the next item, shifted into this index, is still
                // checked.
                --i;
            }
        }
        
        // add up all magnitudes
        foreach (CurrentShakes shake in shakes)
        {
            camX += shake.magnitude;
        }
        
        // convert to random amount in range camera can move
        cameraShakeMagnitude = CAMERA_SHAKE_MULTIPLIER * camX;
        camX = RandWrapper.Random(-cameraShakeMagnitude, cameraShakeMagnitude);
        camY = RandWrapper.Random(-cameraShakeMagnitude, cameraShakeMagnitude);

        // Replaces the local position each frame, so this should sit on a child of what actually
        // moves the camera.
        transform.localPosition = new Vector3(camX, camY, 0.0f);
    }

    private void    ShakeCameraInternal(float magnitude, float duration, GameObject owner)
    {
        CurrentShakes   currentShake = new CurrentShakes();

        // if there is already a shake for that owner then modify that shake
        for(int i = 0; i < shakes.Count; ++i)
        {
            // One shake per owner; a repeat call restarts it with the new values instead of
            // stacking.
            if(shakes[i].owner == owner)
            {
                currentShake            = shakes[i];
                currentShake.duration   = duration;
                currentShake.magnitude  = magnitude;
                currentShake.startTime  = Time.time;

                shakes[i] = currentShake;

                return;
            }
        }

        // add a value for the camera shake that will change some properties
        currentShake.duration = duration;
        currentShake.magnitude = magnitude;
        currentShake.startTime = Time.time;
        currentShake.owner = owner;

        shakes.Add(currentShake);
    }

    private void    ShakeCameraCentreInternal(ZS_Vector3 centre, float magnitude, float range, float duration, GameObject owner)
    {
        // find out how far the centre is from the camera
        float   centreRadius = (transform.position - centre).magnitude;

        // if the camera is within range then proceed
        if (centreRadius < range)
        {
            // the closer it is to the centre, the harder the shake will be
            float   magnitudeMultiplier = 1f - UnityUtilities.CalculatePercentage(centreRadius, 0f, range, false);
            // Cubes the falloff, e.g. halfway to the range edge gives 0.5³ = 0.125 of the
            // magnitude.
            magnitudeMultiplier *= magnitudeMultiplier * magnitudeMultiplier;
            ShakeCameraInternal(magnitude * magnitudeMultiplier, duration, owner);
        }
    }
    
    public static void ShakeCamera(float magnitude, float duration, GameObject owner)
    {
        foreach (ZS_CameraShake shake in shakeList)
        {
            shake.ShakeCameraInternal(magnitude, duration, owner);
        }
    }

    public static void ShakeCameraCentre(ZS_Vector3 centre, float magnitude, float range, float duration, GameObject owner)
    {
        // loop through each shake and call ShakeCameraInternal
        foreach (ZS_CameraShake shake in shakeList)
        {
            shake.ShakeCameraCentreInternal(centre, magnitude, range, duration, owner);
        }
    }
}
