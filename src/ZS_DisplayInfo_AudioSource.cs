/*
 * Each frame, copies the playing state, playback position and clip length of the cached
 * AudioSource into a serialized Stats struct, so the inspector can show them.
 */
using UnityEngine;

public class ZS_DisplayInfo_AudioSource : ZS_MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent< AudioSource >  audioSource;
    private AudioSource AudioSource
    {
        get
        {
            return audioSource.GetComponent;
        }
    }

    [SerializeField]
    private Stats   stats;
    [System.Serializable]
    private struct Stats
    {
        public bool     isPlaying;
        public float    currentProgress;
        public float    totalLength;
    }

    public ZS_DisplayInfo_AudioSource()
        : base()
    {
        this.audioSource = new CachedComponent< AudioSource >(this, true);
    }

    protected void Update()
    {
        var source = this.AudioSource;

        // Stats is rebuilt every frame, so when there is no source every field reads false or 0.
        this.stats = new Stats();
        if( source != null )
        {
            this.stats.isPlaying = source.isPlaying;
            this.stats.currentProgress = source.time;
            // When there is a source but no clip, -1 marks the missing clip, which keeps it apart
            // from a clip of zero length.
            this.stats.totalLength = source.clip != null ? source.clip.length : -1.0f;
        }
    }
}
