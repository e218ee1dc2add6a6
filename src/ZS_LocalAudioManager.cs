/*
 * Gives an object its own pooled audio sources. One is kept for one-shot sounds, played at once,
 * after a delay or picked at random from a list, and fresh sources are handed out for gunshots.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ZS_LocalAudioManager : MonoBehaviour
{
    [SerializeField] private ZS_PooledAudioSource audioSource;
    private ZS_PooledAudioSource oneShotSource;

    protected void Awake()
    {
        oneShotSource = ZS_GlobalPoolingSystem.SpawnPrefab(audioSource, transform, warnIfPoolNotFound: true);
        oneShotSource.name += "_oneshot";
    }

    /// <summary>
    /// Needs Awake to have run, since the one-shot source is created there.
    /// </summary>
    public void PlayOneShot( AudioClip clip )
    {
        oneShotSource.AudioSource.PlayOneShot( clip );
    }

    /// <summary>
    /// Uses a coroutine on this component, so the sound is dropped if the object is deactivated or
    /// destroyed before the delay ends.
    /// </summary>
    public void PlayOneShot( AudioClip clip, float delay )
    {
        StartCoroutine( PlayOnShotDelayed( clip, delay ) );
    }
    
    private IEnumerator PlayOnShotDelayed(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds( delay );
        
        PlayOneShot( clip );
    }

    public void PlayOneShot( AudioClip[] clips )
    {
        if ( clips == null || clips.Length == 0 )
            return;
        PlayOneShot( RandWrapper.Random( clips ) );
    }

    /// <summary>
    /// Each call spawns a new pooled source that the caller keeps; its clip is cleared when it is
    /// killed.
    /// </summary>
    public ZS_PooledAudioSource GetGunShotSource()
    {
        ZS_PooledAudioSource source = ZS_GlobalPoolingSystem.SpawnPrefab( audioSource, transform, warnIfPoolNotFound: true );
        source.name += "_gunshot";
        source.ClearClipOnKill( true );

        return source;
    }
}
