using Gameplay.Sound;
using UnityEngine;

/// <summary>
/// A set of clips for one sound, each with its own volume; playing it picks one at random.
/// </summary>
[CreateAssetMenu(fileName = "AudioCollection.asset", menuName = "Audio/AudioCollection")]
public class AudioCollection : ScriptableObject
{
    [SerializeField]
    private AudioCollectionEntry[] clips = new AudioCollectionEntry[0];

    public int Length { get { return clips.Length; } }

    public AudioClip this[int index] { get { return clips[index].clip; } }

    public float ClipVolume(int index)
    {
        return clips[index].volume;
    }

    /// <summary>
    /// Puts a random clip on the source at its volume and plays it; an empty collection plays nothing.
    /// </summary>
    public void Play(AudioSource source)
    {
        if (Length == 0)
        {
            return;
        }
        int index = Random.Range(0, Length);
        source.clip = clips[index].clip;
        source.volume = clips[index].volume;
        source.Play();
    }

    public void PlayOneShot(AudioSource source)
    {
        if (Length == 0)
        {
            return;
        }
        int index = Random.Range(0, Length);
        source.PlayOneShot(clips[index].clip, clips[index].volume);
    }
}
