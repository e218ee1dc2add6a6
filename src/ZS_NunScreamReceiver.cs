using UnityEngine;

/// <summary>
/// Component added to players that can receive nun scream callbacks
/// </summary>
[RequireComponent(typeof(ZS_EffectsManager), typeof(ZS_PlayerControl))]
public class ZS_NunScreamReceiver : ZS_MonoBehaviour, ZS_EffectsManager.ZS_IEffect, 
    Effects.ZS_INunScream
{
    private ZS_PlayerControl player;

    /// <summary>
    /// Audio is on a child object to make sure spatial blend is 3D, while the character itself is 2D
    /// </summary>
    [SerializeField]
    private AudioSource screamSound;

    [SerializeField]
    private DatabaseValueFloat screamShakeModifier;

    /// <summary>
    /// The strongest scream wins out if multiple screams happen in the same frame
    /// </summary>
    float screamStrength;

    protected void Awake()
    {
        // Safe to cache because RequireComponent guarantees ZS_PlayerControl is present.
        GetComponent(out player);

        // The loop runs all the time at volume 0, and only the volume tracks screams, so no
        // restart is needed.
        screamSound.playOnAwake = true;
        screamSound.loop = true;
        screamSound.volume = screamStrength;
        screamSound.Play();
    }

    protected void LateUpdate()
    {
        // Applies the strongest scream received since the last LateUpdate, then clears it. A frame
        // with no scream leaves the volume at 0.
        screamSound.volume = screamStrength;

        screamStrength = 0f;
    }

    /// <inheritdoc />
    protected void OnEnable()
    {
        GetComponent<ZS_EffectsManager>().RegisterReceiver<Effects.ZS_INunScream>(this);
    }

    /// <inheritdoc />
    protected void OnDisable()
    {
        GetComponent<ZS_EffectsManager>().UnregisterReceiver<Effects.ZS_INunScream>(this);
    }

    #region Effects.ZS_INunScream

    /// <inheritdoc />
    void Effects.ZS_INunScream.AffectWithNunScreamShake(float shakeStrength)
    {
        // Only the locally controlled player hears the scream and feels the shake. Other players'
        // copies ignore it.
        if (!player.CharacterControl.Owner.IsCurrent)
            return;

        //set it as the max strength, because multiple screams could reach here per frame
        screamStrength = Mathf.Max(screamStrength, shakeStrength);

        // Each scream shakes the camera on its own, even when a stronger one arrived in the same
        // frame.
        ZS_CameraShake.ShakeCamera(shakeStrength * screamShakeModifier, 0.2f, gameObject);
    }

    void Effects.ZS_INunScream.ScreamStart() {}
    void Effects.ZS_INunScream.ScreamEnd() {}

    #endregion
}
