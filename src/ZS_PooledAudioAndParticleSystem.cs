/*
 * Pooled effect that plays a sound and its particle systems together, and returns itself once both
 * have finished. OnRevive starts the audio, arms a timer for the clip's length, and starts a
 * coroutine. That coroutine waits for the timer and then for the root particle system and its
 * children to stop being alive before it calls Kill.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ParticleSystem))]
public class ZS_PooledAudioAndParticleSystem : ZS_PoolObject
{
    AudioSource audioSource;
    ParticleSystem[] particleSystems;
    ParticleSystem rootParticleSystem;

    bool audioStopped;

    public AudioSource AudioSource
    {
        get { return audioSource; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The child lookups include inactive objects, so disabled parts are still controlled.
        audioSource = GetComponentInChildren<AudioSource>(true);
        particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        rootParticleSystem = GetComponent<ParticleSystem>();
    }

    public override void OnRevive()
    {
        base.OnRevive();
        audioStopped = false;
        // The timer runs for one play-through of the clip, and the coroutine depends on the flag
        // that this timer sets.
        Invoke("AudioStopped", audioSource.clip.length);
        audioSource.Play();
        StartCoroutine(CheckIfDead());
    }

    public override void OnKill()
    {
        base.OnKill();
        foreach (ParticleSystem ps in particleSystems)
        {
            // Rewinds every particle system so the next reuse starts from the beginning.
            ps.time = 0.0f;
        }
    }

    private void AudioStopped()
    {
        audioStopped = true;
    }

    IEnumerator CheckIfDead()
    {
        yield return new WaitUntil(() => audioStopped);
        // IsAlive(true) also counts child systems, so the object is not killed while any part is
        // still emitting.
        yield return new WaitUntil(() => !rootParticleSystem.IsAlive(true));
        Kill();
    }

    public void Looped(bool isLooped)
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ParticleSystem.MainModule psMain = ps.main;
            psMain.loop = isLooped;
        }
    }
}
