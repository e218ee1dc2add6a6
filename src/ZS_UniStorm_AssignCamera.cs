using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Special script that handles setting the target camera
/// </summary>
public class ZS_UniStorm_AssignCamera : ZS_MonoBehaviour
{
    public PostProcessingProfile profile;
    public bool useProfile;

    /// <summary>
    /// Runs in Start so the weather system singleton has had its Awake before this camera
    /// registers.
    /// </summary>
    protected void Start()
    {
        // Notify the system of this new camera
        SingletonBase<ZS_WeatherSystem>.Instance.SetPlayerCamera(GetComponent<Camera>());

        // Add a post processing behaviour if needed
        if (useProfile)
        {
            // Never adds a second PostProcessingBehaviour, and without a profile nothing is added
            // at all.
            if (!GetComponent<PostProcessingBehaviour>())
            {
                if (profile != null)
                {
                    PostProcessingBehaviour postBehaviour = gameObject.AddComponent<PostProcessingBehaviour>();
                    postBehaviour.profile = profile;
                }
            }
        }
    }
}
