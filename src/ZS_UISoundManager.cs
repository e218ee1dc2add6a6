/*
 * Plays UI sounds from one pool of audio sources per clip, held by a persistent singleton that is
 * created on the first reservation. Play only works for clips that were reserved earlier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class ZS_UISoundManager : PersistentSingleton<ZS_UISoundManager>
{
    private Dictionary<AudioClip, ZS_PoolingSystemManaged<ZS_PooledAudioSource>> pool = new Dictionary<AudioClip, ZS_PoolingSystemManaged<ZS_PooledAudioSource>>();

    /// <summary>
    /// Creates the manager object if missing. It then either builds a pool for the clip from a new
    /// template source parented under the manager, or raises an existing pool's limit. Example:
    /// reserving 3 then 5 leaves maxInstances at 5, and a later reservation of 2 keeps 5.
    /// </summary>
    public static void ReserveInstances(AudioClip clip, AudioMixerGroup mixerGroup, int amount)
    {
        if ( SingletonBase<ZS_UISoundManager>.Instance == null )
        {
            GameObject uiSoundManager = new GameObject( "UISoundManager" );
            uiSoundManager.AddComponent< ZS_UISoundManager >();
        }
        

        ZS_PoolingSystemManaged<ZS_PooledAudioSource> sourcePool;
        if (!SingletonBase<ZS_UISoundManager>.Instance.pool.TryGetValue(clip, out sourcePool))
        {
            GameObject audioSourceObj = new GameObject("AudioSource_" + clip);
            AudioSource audioSource = audioSourceObj.AddComponent< AudioSource >();

            audioSource.outputAudioMixerGroup = mixerGroup;
            audioSource.playOnAwake = false;
            audioSource.clip = clip;

            ZS_PooledAudioSource pooledAudioSource = audioSourceObj.AddComponent< ZS_PooledAudioSource >();

            audioSourceObj.transform.SetParent( SingletonBase<ZS_UISoundManager>.Instance.transform );
            // The first reservation's mixer group stays with the clip; later calls with another
            // group do not change it.
            sourcePool = new ZS_PoolingSystemManaged< ZS_PooledAudioSource >( amount, pooledAudioSource );
            sourcePool.SetCommonTransform( SingletonBase<ZS_UISoundManager>.Instance.transform );

            SingletonBase<ZS_UISoundManager>.Instance.pool[clip] = sourcePool;
        }
        else
        {
            sourcePool.maxInstances = Mathf.Max( sourcePool.maxInstances, amount );
        }
    }

    /// <summary>
    /// Reserves every clip of the collection with the same amount.
    /// </summary>
    public static void ReserveInstances( AudioCollection collection, AudioMixerGroup mixerGroup, int amount = 1 )
    {
        for ( int i=0; i < collection.Length; ++i )
        {
            ReserveInstances( collection[i], mixerGroup, amount );
        }
    }

    /// <summary>
    /// Revives a pooled source under the manager and plays its preset clip. An unreserved clip only
    /// logs an error, with the caller as context.
    /// </summary>
    public static void Play( AudioClip clip, Object context )
    {
        ZS_PoolingSystemManaged< ZS_PooledAudioSource > sourcePool;
        if (SingletonBase<ZS_UISoundManager>.Instance.pool.TryGetValue(clip, out sourcePool))
        {
            sourcePool.Revive( Vector3.zero, Quaternion.identity, SingletonBase<ZS_UISoundManager>.Instance.transform, true ).AudioSource.Play();
            return;
        }

        Debug.LogError( $"The given clip {clip} has not been reserved", context );
    }

    /// <summary>
    /// Picks one clip of the collection at random, so every clip in the collection has to be
    /// reserved, as the collection overload of ReserveInstances does.
    /// </summary>
    public static void Play( AudioCollection audio, Object context )
    {
        Play( RandWrapper.Random( audio ), context );
    }
}
