/*
 * Scales this object evenly over duration seconds each time it is enabled, following sizeCurve
 * sampled from 0 to 1, and plays a slam sound once as the animation ends. Awake reserves one sound
 * instance. OnEnable records the start time and sets playing. Update then sets the scale each
 * frame until the elapsed time reaches duration.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Animates the scale of an object along a curve
/// </summary>
public class ZS_UIObjectAnimation : ZS_MonoBehaviour
{
    [SerializeField]
    private float minSize = 1;
    [SerializeField]
    private float maxSize = 2;

    [SerializeField]
    private float duration = 0.5f;
    [SerializeField]
    private AnimationCurve sizeCurve = default;

    [SerializeField]
    private AudioCollection slamSounds = default;
    [SerializeField]
    private AudioMixerGroup audioMixerGroup = default;

    private float startTime;
    private bool playing;

    protected void Awake()
    {
        if (slamSounds != null)
            ZS_UISoundManager.ReserveInstances(slamSounds, audioMixerGroup, 1);
    }
    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        // Stamped on every enable, so re-enabling the object restarts the animation from the
        // beginning.
        startTime = Time.time;
        playing = true;

    }

    protected void Update()
    {
        // The scale changes only when slamSounds is assigned; with no sound collection the object
        // keeps its current scale.
        if (slamSounds != null)
            if (playing)
            {
                float elapsedTime = Time.time - startTime;
                // Clamping to duration makes the last frame sample the curve at exactly t = 1.
                // Clearing playing means the sound plays once. With duration 0.5 and 0.25 s
                // elapsed, t is 0.5.
                if (elapsedTime >= duration)
                {
                    elapsedTime = duration;
                    playing = false;
                    ZS_UISoundManager.Play(slamSounds, this);
                }

                float t = elapsedTime / duration;
                float size = sizeCurve.Evaluate(t).ApplyPercentage(minSize, maxSize);
                transform.localScale = new Vector3(size, size, size);
            }
    }
}
