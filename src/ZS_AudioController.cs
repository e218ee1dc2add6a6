/*
 * Wraps the required AudioSource with eased control over its volume and pitch. Each has a
 * SoundParams holding a target, a 0 to 1 modifier and an optional easing rate. Changing a target
 * subscribes the controller to an ExternalLateUpdate on the same object, whose callback steps both
 * values once per late update and unsubscribes once neither is still moving. The controller also
 * registers with ZS_SoundProximityManager, and EnableProximity switches the source off and on
 * while remembering whether playback should resume, which Play honours by deferring playback while
 * proximity is off.
 */
using System;
using Gameplay.Sound;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ZS_AudioController : ZS_MonoBehaviour, ZS_IDisableInterface, IOnExternalLateUpdate
{
    /// <summary>
    /// Adapter that lets SoundParams read and write the source's volume without knowing about the
    /// controller.
    /// </summary>
    private class VolumeSoundParamsInterface : ISoundParamsInterface
    {
        private ZS_AudioController audioController;
        public VolumeSoundParamsInterface(ZS_AudioController audioController)
        {
            this.audioController = audioController;
        }
        public float Get()
        {
            return audioController.AudioSource.volume;
        }
        public void Set(float val)
        {
            audioController.AudioSource.volume = val;
        }
    }
    /// <summary>
    /// Adapter that lets SoundParams read and write the source's pitch without knowing about the
    /// controller.
    /// </summary>
    private class PitchSoundParamsInterface : ISoundParamsInterface
    {
        private ZS_AudioController audioController;
        public PitchSoundParamsInterface(ZS_AudioController audioController)
        {
            this.audioController = audioController;
        }
        public float Get()
        {
            return audioController.AudioSource.pitch;
        }
        public void Set(float val)
        {
            audioController.AudioSource.pitch = val;
        }
    }
    private VolumeSoundParamsInterface volumeSoundParamsInterface;
    private PitchSoundParamsInterface pitchSoundParamsInterface;

    [Serializable]
    public struct SoundParams
    {
        public SoundParams(bool shouldLerp, float lerpRatio, float target, float modifier)
        {
            this.shouldLerp = shouldLerp;
            this.lerpRatio = lerpRatio;
            this.target = target;
            this.modifier = modifier;
            lerping = false;
        }
        /// <summary>
        /// Takes one easing step and returns true while the value has not yet reached its target.
        /// </summary>
        internal bool Update(ISoundParamsInterface soundParamsInterface)
        {
            bool hasMoreLerp = false;
            if (lerping)
            {
                if (modifier != 0.0f)
                {
                    // The source's value is divided by modifier before lerping and multiplied back
                    // on write; with modifier 0.5, volume 0.25, target 1, lerpRatio 2 and
                    // deltaTime 0.1 the step gives 0.6, which is written as volume 0.3.
                    float result = Mathf.Lerp(soundParamsInterface.Get() / modifier, target, lerpRatio * Time.deltaTime);
                    // Measured before the snap below, so the step that snaps to the target returns
                    // false and the controller stops listening.
                    hasMoreLerp = Mathf.Abs(target - result) > 0.01f;
                    if (Mathf.Abs(target - result) <= 0.01f)
                    {
                        result = target;
                        lerping = false;
                    }
                    soundParamsInterface.Set(result * modifier);
                }
                else
                {
                    // With a zero modifier the value is forced to 0 and false is returned, so the
                    // controller stops listening even though lerping stays set.
                    soundParamsInterface.Set(0.0f);
                }
            }
            return hasMoreLerp;
        }
        /// <summary>
        /// Returns true only when the target changes; without easing the value is written at once
        /// and lerping stays false, so Update leaves it alone.
        /// </summary>
        internal bool SetTarget(ISoundParamsInterface soundParamsInterface, float newTarget)
        {
            if (target != newTarget)
            {
                if (shouldLerp)
                {
                    lerping = true;
                }
                else
                {
                    soundParamsInterface.Set(newTarget);
                }
                target = newTarget;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A property rather than a field, so Unity does not serialize it and it starts false on
        /// every loaded instance.
        /// </summary>
        public bool lerping { get; set; }
        public bool shouldLerp;
        [ConditionalEnableAttribute("shouldLerp", true)]
        public float lerpRatio;
        public float target;
        [Range(0.0f, 1.0f)]
        public float modifier;
    }

    public interface ISoundParamsInterface
    {
        float Get();
        void Set(float val);
    }
    [SerializeField]
    [HideInInspector]
    private CachedComponent<AudioSource> thisAudioSource;

    public AudioSource AudioSource { get { return thisAudioSource.GetComponent; } }

    [SerializeField]
    private SoundParams volumeParams = new SoundParams(false, 0.0f, 1.0f, 1.0f);
    [SerializeField]
    private SoundParams pitchParams = new SoundParams(false, 0.0f, 1.0f, 1.0f);
    [SerializeField]
    private ZS_SoundProximityEntry soundProximityEntry;
    [SerializeField]
    private ExternalLateUpdate externalLateUpdate;

    /// <summary>
    /// The adapters are built in the constructor so they exist before Awake or OnValidate use them.
    /// </summary>
    public ZS_AudioController()
    {
        thisAudioSource = new CachedComponent<AudioSource>(this);
        volumeSoundParamsInterface = new VolumeSoundParamsInterface(this);
        pitchSoundParamsInterface = new PitchSoundParamsInterface(this);
    }
    protected void Awake()
    {
        // Applies the serialized targets to the source at start, before any easing has run.
        volumeSoundParamsInterface.Set(volumeParams.target);
        pitchSoundParamsInterface.Set(pitchParams.target);
    }
    protected override void OnValidate()
    {
        base.OnValidate();
        // Looks up or adds the ExternalLateUpdate when the component is edited, so the serialized
        // reference is already set when OnEnable subscribes through it.
        if (externalLateUpdate == null && !GetComponent(out externalLateUpdate))
        {
            externalLateUpdate = gameObject.AddComponent<ExternalLateUpdate>();
        }
    }
    private void ListenToLateUpdate(bool listen)
    {
        externalLateUpdate.SetCallback(this, listen);
    }
    protected void OnEnable()
    {
        ZS_SoundProximityManager.Register(this);
        // Subscribing here means the first late update after enabling unsubscribes again unless a
        // value is still easing.
        ListenToLateUpdate(true);
    }
    protected void OnDisable()
    {
        ZS_SoundProximityManager.Unregister(this);
        ListenToLateUpdate(false);
    }
    /// <summary>
    /// Both values are stepped every call; the subscription ends only when neither reports more
    /// easing.
    /// </summary>
    void IOnExternalLateUpdate.OnExternalLateUpdate()
    {
        var anyLerp = false;
        anyLerp |= volumeParams.Update(volumeSoundParamsInterface);
        anyLerp |= pitchParams.Update(pitchSoundParamsInterface);
        if (!anyLerp)
        {
            ListenToLateUpdate(false);
        }
    }
    public bool IsPlaying
    {
        get
        {
            return AudioSource.isPlaying;
        }
    }
    public bool IsPlayingAndAudible
    {
        get
        {
            // Also requires a volume above zero, so a playing source that has faded out counts as
            // inaudible.
            return AudioSource.isPlaying && AudioSource.volume > 0.0f;
        }
    }
    public float Position
    {
        get
        {
            if (AudioSource.clip == null)
            {
                return 0.0f;
            }

            return AudioSource.time;
        }
    }
    public float Length
    {
        get
        {
            if (AudioSource.clip == null)
            {
                return 0.0f;
            }

            return AudioSource.clip.length;
        }
    }
    public float TotalProgress
    {
        get
        {
            if (AudioSource.clip == null)
            {
                // With no clip, progress reads as complete; otherwise 1.5 s into a 3 s clip gives
                // 0.5.
                return 1.0f;
            }
            
            return AudioSource.time / AudioSource.clip.length;
        }
    }
    public void SetTargetVolume(float val)
    {
        if (volumeParams.SetTarget(volumeSoundParamsInterface, val))
        {
            ListenToLateUpdate(true);
        }
    }
    public void SetTargetPitch(float val)
    {
        if (pitchParams.SetTarget(pitchSoundParamsInterface, val))
        {
            ListenToLateUpdate(true);
        }
    }
    public void Play(AudioClip clip = null, float volume = -1)
    {
        if (clip != null)
        {
            AudioSource.clip = clip;
        }
        // A given volume becomes the target; if easing is on, the source starts silent and fades to
        // it. A negative volume keeps the current level.
        if (volume >= 0.0f)
        {
            AudioSource.volume = 0.0f;
            // SetTarget returns false when the target is unchanged, so easing is forced on below
            // to fade up again from the zero just written.
            volumeParams.SetTarget(volumeSoundParamsInterface, volume);
            if (volumeParams.shouldLerp)
            {
                volumeParams.lerping = true;
                ListenToLateUpdate(true);
            }
            else
            {
                volumeSoundParamsInterface.Set(volume);
            }
        }
        if (proximityEnabled)
        {
            AudioSource.Play();
        }
        else
        {
            // While proximity has the source disabled, the request is remembered and
            // EnableProximity(true) starts playback later.
            shouldPlayProximity = true;
        }
    }
    public void Play(AudioCollection collection, float volume = -1)
    {
        Play(RandWrapper.Random(collection), volume);
    }
    public void Stop()
    {
        AudioSource.Stop();
        if (shouldPlayProximity)
        {
            // Clears a deferred Play so that re-enabling proximity does not start the sound.
            shouldPlayProximity = false;
        }
    }
    public void PlayOneShot(AudioClip clip)
    {
        AudioSource.PlayOneShot(clip);
    }
    /// <summary>
    /// Plays a one-shot clip from a audio collection
    /// </summary>
    /// <param name="clips"></param>
    /// <param name="volume">volume to scale the one-shot within the collection, if none is given, it uses the original volume parameter</param>
    /// <returns>Returns the length of the playing clip, this can be utilised for the maximum length of a sound that should stop playing</returns>
    public float PlayOneShot(AudioCollection clips, float volume = -1)
    {
        int index = RandWrapper.RandomExclusive(0, clips.Length);
        AudioClip clip = clips[index];
        if (volume < 0.0f)
        {
            // Without a volume, the volume modifier is used as the scale.
            volume = volumeParams.modifier;
        }

        // The final scale multiplies the collection's per-clip volume by the given volume; a clip
        // volume of 0.8 with volume 0.5 plays at 0.4.
        float localvolume = clips.ClipVolume(index);
        AudioSource.PlayOneShot(clip, localvolume * volume);
        return clip.length;
    }
    void ZS_IDisableInterface.OnDisable(bool shouldDisable)
    {
        // Fades or cuts the volume to 0 or back to 1, depending on the volume easing setting.
        SetTargetVolume(shouldDisable ? 0 : 1);
    }

    bool proximityEnabled = true;
    /// <summary>
    /// While proximity is off the source is disabled, so this reports the pending play flag
    /// instead.
    /// </summary>
    public bool IsProximityPlaying { get { return proximityEnabled ? AudioSource.isPlaying : shouldPlayProximity ; } }
    public void EnableProximity(bool shouldEnable)
    {
        if (proximityEnabled != shouldEnable)
        {
            var audioSource = AudioSource;
            // Captured before the source is disabled, so the flag below records whether the sound
            // was playing at that moment.
            var wasPlaying = audioSource.isPlaying;
            audioSource.enabled = proximityEnabled = shouldEnable;
            if (shouldEnable)
            {
                // Playback resumes only when a play was pending and the source is not already
                // playing; it restarts Play from the current clip position rules of
                // AudioSource.Play.
                if (shouldPlayProximity && !wasPlaying)
                {
                    audioSource.Play();
                }
            }
            else
            {
                shouldPlayProximity = wasPlaying;
            }
        }
    }
    public ZS_SoundProximityEntry SoundProximityEntry { get { return soundProximityEntry; } }
    bool shouldPlayProximity;
}
