using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ZS_PooledAudioSource : ZS_PoolObject
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<AudioSource> cachedAudioSource;

    /// <summary>
    /// When set, revival drops the clip instead of replaying it.
    /// </summary>
    bool clearClipOnKill;

    public AudioSource AudioSource
    {
        get { return cachedAudioSource.GetComponent; }
    }

    public ZS_PooledAudioSource()
    {
        cachedAudioSource = new CachedComponent<AudioSource>(this, ESourceOfCachedComponent.OnSelf, true, true);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// NOTE: NO LIFE WILL BE GIVEN TO THE POOL OBJECT
    /// </summary>
    public void Play(AudioCollection collection)
    {
        // Plays without setting a life, so the object only returns to the pool when something else
        // kills it.
        AudioClip clip = RandWrapper.Random(collection);
        AudioSource.clip = clip;
        AudioSource.Play();
    }

    /// <summary>
    /// Plays the audio clip and gives this object life. Suggested to not be used with Pooling systems.
    /// </summary>
    public void PlayAndDestroy(AudioCollection collection)
    {
        AudioClip clip = RandWrapper.Random(collection);
        AudioSource.clip = clip;
        AudioSource.Play();
        // Dies when the clip ends.
        SetLife(clip.length);
    }

    public override void OnRevive()
    {
        base.OnRevive();

        if (clearClipOnKill)
        {
            AudioSource.clip = null;
        }
        else
        {
            // A reused source replays its previous clip and gets a matching life.
            if (AudioSource.clip != null)
            {
                SetLife(AudioSource.clip.length);
                AudioSource.Play();
            }
        }
    }

    public void ClearClipOnKill(bool shouldClear)
    {
        clearClipOnKill = shouldClear;
    }
}
