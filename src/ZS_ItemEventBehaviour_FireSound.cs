/*
 * Plays a randomly chosen shot clip on each Fire event, pitched by the weapon's level, and
 * schedules a tail clip after it. Three pooled sources are taken when the component is enabled and
 * used round robin, so up to three shots can overlap. Each new shot cancels the pending tail, so
 * in rapid fire only the last shot's tail plays. Unequipping lets playing sources finish detached
 * and releases the rest.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Event behaviour singleshot of a clip for "fire" event, comes with a tail.
/// The tail will not be played if it's a multiple shot ( full-auto )
/// </summary>
[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_FireSound : ZS_ItemEventBehaviour_Fire
{
    private ZS_LocalAudioManager audioManager;

    [SerializeField] private DatabaseValuesFloat pitchValues;

    private float Pitch()
    {
        // The weapon's level indexes the database values, so each level can have its own pitch.
        var level = weapon.Level;
        return pitchValues[level];
    }

    [SerializeField] private AudioClip[] midClips;
    [SerializeField] private AudioClip tailClip;

    private Queue<ZS_PooledAudioSource> audioSources;
    private ZS_PooledAudioSource lastSource;
    private Coroutine tailCoroutine;

    protected override void Awake()
    {
        base.Awake();

        GetComponent(out audioManager);

        ListenForEvents("Fire", OnEvent_fire);
    }

    protected void OnEnable()
    {
        // A fresh queue of three sources is built on every enable; OnUnequip empties it.
        audioSources = new Queue<ZS_PooledAudioSource>();
        for (int i = 0; i < 3; ++i)
        {
            audioSources.Enqueue(audioManager.GetGunShotSource());
        }
    }

    public override void OnUnequip()
    {
        base.OnUnequip();

        foreach (var source in audioSources)
        {
            var audioSource = source.AudioSource;
            if (audioSource.isPlaying)
            {
                // Wait until it is done playing, then free it
                source.SetLife(audioSource.clip.length - audioSource.time);
                source.transform.SetParent(null);
            }
            else
            {
                source.Kill();
            }
        }

        audioSources.Clear();
    }

    private void OnEvent_fire()
    {
        AudioClip clip = RandWrapper.Random(midClips);

        ZS_PooledAudioSource newSource = GetAudioSource();
        lastSource = newSource;

        if (newSource != null)
        {
            AudioSource audioSource = newSource.AudioSource;
            
            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.time = 0;
            audioSource.enabled = true;
            audioSource.Play();
            audioSource.pitch = Pitch();
        }

        // Schedule the tail
        if (tailClip != null)
        {
            if (tailCoroutine != null)
            {
                StopCoroutine(tailCoroutine);
            }

            // The delay is the shot clip's length, so the tail follows when the shot would end.
            tailCoroutine = StartCoroutine(PlayTail(tailClip, clip.length));
        }
    }

    /// <summary>
    /// Moves the front source to the back and returns it, so successive calls cycle through all
    /// three. On an empty queue it logs an exception and returns null.
    /// </summary>
    private ZS_PooledAudioSource GetAudioSource()
    {
        if (audioSources.Count > 0)
        {
            var source = audioSources.Dequeue();
            audioSources.Enqueue(source);
            return source;
        }

        DebugWrapper.LogException($"Queue is empty on this object {this}", this);
        return null;
    }

    private IEnumerator PlayTail(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);

        // The tail starts at the playback position of the previous source, read before rotating to
        // the next one.
        var time = lastSource.AudioSource.time;

        ZS_PooledAudioSource newSource = GetAudioSource();
        lastSource = newSource;

        if (newSource != null)
        {
            AudioSource audioSource = newSource.AudioSource;

            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.time = time;
            audioSource.Play();
            audioSource.pitch = Pitch();
        }

        // Clearing the handle marks that no tail is pending.
        tailCoroutine = null;
    }
}
