/*
 * Drives a weapon's fire rate from the progress of a three-part firing sound. Fire start and fire
 * end events walk a state machine through silence, a start clip, a looping mid clip and a tail
 * clip. Each transition plays its clip on a single audio source and may schedule the next state
 * with a coroutine. While the start or tail clip plays, LateUpdate maps its playback fraction
 * through the curve to weapon.FireRateModifier, so firing spins up and down with the sound.
 * Unequipping resets to silence and cancels any scheduled transition.
 */
using System;
using System.Collections;
using UnityEngine;
/// <summary>
/// Event behaviour set as sound. The progress of the start and tail clips controls the fire rate.
/// Not playing means that fireRate is 0.
/// Playing the looping mid clip means that fireRate is the weapon's default.
/// </summary>
public class ZS_ItemEventBehaviour_FireContinuesSound : ZS_ItemEventBehaviour_FireState
{
    [Tooltip(
        "The start and end time are constnat( 0.0f and 1.0f ), but the fire rate modifier can be anything, as long as it's positive")]
    [SerializeField]
    private AnimationCurve fireRateModifier = AnimationCurve.EaseInOut(0.0f, float.Epsilon, 1.0f, 1.0f);

    [SerializeField] private AudioClip startClip;
    [SerializeField] private AudioClip midClip;
    [SerializeField] private AudioClip tailClip;

    [Serializable]
    private enum SoundState
    {
        NotPlaying,
        PlayingStart,
        PlayingMid,
        PlayingEnd
    }

    private AudioSource audioSource;
    private Transform soundParent;
    /// <summary>
    /// Instantiated once in Start to make the single source that every state plays on.
    /// </summary>
    [SerializeField] private AudioSource audioSourcePrefab;
    private SoundState currentState;
    /// <summary>
    /// Handle of the one pending delayed transition; scheduling a new one replaces it.
    /// </summary>
    private Coroutine transitioningCorouting;

    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Fire_FireStart", OnEvent_fireStart);
        ListenForEvents("Fire_FireEnd", OnEvent_fireEnd);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected virtual void Start()
    {
        // The sound parent sits at zero offset on this object, so the audio follows the weapon.
        soundParent = new GameObject($"{name}_sound_parent").transform;
        soundParent.SetParent(transform);
        soundParent.transform.localPosition = Vector3.zero;
        soundParent.transform.localRotation = Quaternion.identity;
        Func<AudioClip, string, AudioSource> createAudioSource = (clip, name) =>
        {
            var s = Instantiate(audioSourcePrefab, soundParent);
            s.gameObject.name = $"{(clip != null ? clip.name : "CLIP")}{name}";
            s.gameObject.transform.localPosition = Vector3.zero;
            s.gameObject.transform.localRotation = Quaternion.identity;
            s.gameObject.transform.SetParent(soundParent);
            s.clip = clip;
            s.playOnAwake = false;
            return s;
        };
        // The source starts with no clip; each state sets its own clip when it plays.
        audioSource = createAudioSource(null, "");

        // currentState starts as NotPlaying, so this sets the fire rate to zero before any event
        // arrives.
        UpdateFireRate(currentState);
    }

    protected void LateUpdate()
    {
        // Only the start and tail states need per-frame updates, because their modifier depends on
        // audioSource.time; the mid and silent states use fixed values set on entry.
        if (currentState == SoundState.PlayingEnd ||
            currentState == SoundState.PlayingStart)
        {
            UpdateFireRate(currentState);
        }
    }

    public override void OnUnequip()
    {
        base.OnUnequip();

        // The state is reset directly rather than through SwitchStates, so no transition rules or
        // throws apply.
        currentState = SoundState.NotPlaying;
        Stop();
    }

    private IEnumerator SwitchStatesInFutureImp(float delayTime, SoundState soundState)
    {
        yield return new WaitForSeconds(delayTime);
        // The handle is cleared before switching because SwitchStates may schedule a new
        // transition and Stop checks this handle.
        transitioningCorouting = null;
        currentState = SwitchStates(currentState, soundState);
    }

    private void SwitchStatesInFuture(float delayTime, SoundState soundState)
    {
        // Stopping the previous coroutine keeps at most one pending transition, so a stale
        // start-to-mid switch cannot fire after the trigger is released.
        if (transitioningCorouting != null)
        {
            StopCoroutine(transitioningCorouting);
        }

        transitioningCorouting = StartCoroutine(SwitchStatesInFutureImp(delayTime, soundState));
    }

    private void Stop()
    {
        if (transitioningCorouting != null)
        {
            StopCoroutine(transitioningCorouting);
            transitioningCorouting = null;
        }

        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.clip = null;
        }
    }

    private void PlayAudio(AudioClip clip, bool loop, float startingTime)
    {
        audioSource.Stop();
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.time = startingTime;
        audioSource.Play();
    }

    /// <summary>
    /// Allowed moves are silence to start, start to mid or tail, mid to tail, and tail to silence
    /// or back to start. Any other move, such as a second fire start during mid, throws
    /// ArgumentOutOfRangeException before the fire rate is updated. The caller assigns the returned
    /// state.
    /// </summary>
    private SoundState SwitchStates(SoundState currentState, SoundState nextState)
    {
        switch (currentState)
        {
            case SoundState.NotPlaying:
                if (nextState == SoundState.PlayingStart)
                {
                    PlayAudio(startClip, false, 0.0f);
                    // The mid state is entered once the start clip's length has passed, which is
                    // when that clip would finish.
                    SwitchStatesInFuture(startClip.length, SoundState.PlayingMid);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState} - {nextState}");
                }

                break;

            case SoundState.PlayingStart:
                switch (nextState)
                {
                    case SoundState.PlayingMid:
                        PlayAudio(midClip, true, 0.0f);
                        audioSource.Play();
                        break;

                    case SoundState.PlayingEnd:

                        // Releasing during spin-up mirrors the position. If the start clip is 30%
                        // through, the tail starts 70% in, and with the default ease the tail's 1
                        // - curve(0.7) roughly equals the start's curve(0.3), so the rate keeps
                        // falling from where it was.
                        var percentageDone = audioSource.time / audioSource.clip.length;

                        PlayAudio(tailClip, false, tailClip.length * (1.0f - percentageDone));
                        // audioSource.time is read after PlayAudio has set the tail's start, so
                        // this waits for the rest of the tail.
                        SwitchStatesInFuture(tailClip.length - audioSource.time, SoundState.NotPlaying);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState} - {nextState}");
                }

                break;
            case SoundState.PlayingMid:
                if (nextState == SoundState.PlayingEnd)
                {
                    // From mid, the tail always plays from its beginning, fading from full rate to
                    // zero.
                    PlayAudio(tailClip, false, 0.0f);
                    SwitchStatesInFuture(tailClip.length, SoundState.NotPlaying);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState} - {nextState}");
                }

                break;

            case SoundState.PlayingEnd:
                switch (nextState)
                {
                    case SoundState.NotPlaying:
                        // Reaching the end of the tail silences the source, and UpdateFireRate
                        // then sets the rate to zero.
                        Stop();
                        break;

                    case SoundState.PlayingStart:

                        // Firing again during the tail mirrors the release case. A tail 25%
                        // through starts the spin-up at 75%, and the wait before mid is the
                        // remaining start-clip time read back from the source.
                        var percentageDone = audioSource.time / audioSource.clip.length;

                        PlayAudio(startClip, false, startClip.length * (1.0f - percentageDone));
                        SwitchStatesInFuture(startClip.length - audioSource.time, SoundState.PlayingMid);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState} - {nextState}");
                }

                break;

            default:
                throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState} - {nextState}");
        }

        // This runs after the clip change, so the start and tail cases read progress from the new
        // clip.
        UpdateFireRate(nextState);
        return nextState;
    }

    /// <summary>
    /// Maps a state to weapon.FireRateModifier: 0 when silent, 1 during mid, the curve of clip
    /// progress during start, and one minus that curve during the tail. The start and tail cases
    /// divide by the current clip's length, so the source must have a clip set.
    /// </summary>
    private void UpdateFireRate(SoundState soundState)
    {
        switch (soundState)
        {
            case SoundState.NotPlaying:
                weapon.FireRateModifier = 0.0f;
                break;

            case SoundState.PlayingStart:

                var percentageDoneS = audioSource.time / audioSource.clip.length;
                weapon.FireRateModifier = fireRateModifier.Evaluate(percentageDoneS);
                break;

            case SoundState.PlayingMid:
                // weapon fires at weapon default speed
                weapon.FireRateModifier = 1.0f;
                break;

            case SoundState.PlayingEnd:

                var percentageDoneE = audioSource.time / audioSource.clip.length;
                weapon.FireRateModifier = 1.0f - fireRateModifier.Evaluate(percentageDoneE);
                break;

            default:
                throw new ArgumentOutOfRangeException($"Sound state unexpected: {currentState}");
        }
    }

    private void OnEvent_fireStart()
    {
        // The result is only assigned after SwitchStates returns, so a throw leaves currentState
        // unchanged.
        currentState = SwitchStates(currentState, SoundState.PlayingStart);
    }

    private void OnEvent_fireEnd()
    {
        currentState = SwitchStates(currentState, SoundState.PlayingEnd);
    }
}
