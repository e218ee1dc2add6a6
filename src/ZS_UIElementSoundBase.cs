/*
 * Plays one clip through the shared UI sound manager, reserving three pooled sources for it on its
 * mixer group when awakened.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ZS_UIElementSoundBase : ZS_MonoBehaviour
{
    [SerializeField] private AudioClip audio;
    [SerializeField] private AudioMixerGroup audioMixerGroup;

    protected void Awake()
    {
        ZS_UISoundManager.ReserveInstances( audio, audioMixerGroup, 3 );
    }

    public void Play()
    {
        ZS_UISoundManager.Play(audio, this );
    }
}
