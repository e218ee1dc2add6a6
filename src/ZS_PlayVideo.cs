using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Plays the serialized clips, then the URL videos from database entries, each fading to black,
/// then fires OnFinished.
/// </summary>
public class ZS_PlayVideo : MonoBehaviour, IOnPlatformFailedToInitialise
{
    [SerializeField]
    private RawImage rawImage;
    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private VideoInfo[] videoClips;

    [SerializeField]
    private UnityEvent OnFinished;

    [System.Serializable]
    private struct VideoInfo
    {
        public string videoName;
        [Range(0.0f, 1.0f)]
        public float volume;

        public VideoClip clip;
    }

    [SerializeField]
    private float innerFadeDuration = 0.5f;

    /// <summary>
    /// Any of these pressed while the window has focus skips the current video.
    /// </summary>
    KeyCode[] kSkipKeys = { KeyCode.Space, KeyCode.Escape, KeyCode.KeypadEnter, KeyCode.Mouse0, KeyCode.JoystickButton0 };
    bool skipping;
    private List<string> playedVideos = new List<string>();

    protected void Awake()
    {
        // Playback is started by the coroutine only, after clip, source and volume are set.
        videoPlayer.playOnAwake = false;
        // Starts black so nothing shows before the first frame arrives.
        rawImage.color = Color.black;
        StartCoroutine(PlayVideos());
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<IOnPlatformFailedToInitialise>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<IOnPlatformFailedToInitialise>(this);
    }

    protected void Update()
    {
        // MEDIA FEATURE NOT FOUND, END VIDEO HERE
        if (!ZS_GlobalInitialiser.sDoesMediaFoundationExist)
        {
            // Without media support no video can play; Finished runs each frame while this holds,
            // so OnFinished can fire repeatedly.
            Finished();
            return;
        }

        if (Application.isFocused)
        {
            foreach (KeyCode key in kSkipKeys)
            {
                if (Input.GetKeyDown(key))
                {
                    skipping = true;
                }
            }
        }
    }

    IEnumerator PlayVideos()
    {
        foreach (VideoInfo videoClip in videoClips)
        {
            // Names already played are skipped, so a duplicate name in the list or database plays
            // once.
            if (!ShouldPlay(videoClip.videoName))
            {
                continue;
            }
            videoPlayer.Stop();
            videoPlayer.source = VideoSource.VideoClip;
            videoPlayer.clip = videoClip.clip;
            // Track 0 volume is set before play, and the fade later scales from this value.
            videoPlayer.SetDirectAudioVolume(0, videoClip.volume);
            videoPlayer.Prepare();
            videoPlayer.Play();
            yield return WaitUntilFinished(IsSkippable(videoClip.videoName));
            OnPlayed(videoClip.videoName);
        }

        List<DatabaseManager.DatabaseEntry> databases = new List<DatabaseManager.DatabaseEntry>();
        // Every database string entry with this prefix is a video URL, played after the clips.
        DatabaseManager.GetExistingEntriesStartingWith(databases, "game_intro-video_");
        foreach (DatabaseManager.DatabaseEntry entry in databases)
        {
            DatabaseScriptableValueBase databaseValue = entry.Database;
            if (databaseValue is DatabaseScriptableValueString DSVS)
            {
                if (!ShouldPlay(DSVS.Path))
                {
                    continue;
                }
                videoPlayer.Stop();
                videoPlayer.source = VideoSource.Url;
                videoPlayer.url = DSVS.Value;
                videoPlayer.Prepare();
                videoPlayer.Play();
                yield return WaitUntilFinished(IsSkippable(DSVS.Path));
                OnPlayed(DSVS.Path);
            }
            else
            {
                DebugWrapper.LogException($"Expected this to be of type string, but got {databaseValue.GetType()}");
            }
        }
        Finished();
    }

    private bool ShouldPlay(string path)
    {
        return !playedVideos.Contains(path);
    }

    private bool IsSkippable(string path)
    {
        return true;
    }

    private void OnPlayed(string path)
    {
        playedVideos.Add(path);
    }

    IEnumerator WaitUntilFinished(bool canBeSkipped)
    {
        // Clears skip presses made during the previous video or its fade.
        skipping = false;
        bool didStart = false;
        float startTime = Time.time;
        while (true)
        {
            if (!didStart)
            {
                if (videoPlayer.isPlaying)
                {
                    didStart = true;
                    // Get the texture
                    RenderTexture texture = RenderTexture.GetTemporary((int)videoPlayer.width, (int)videoPlayer.height);
                    rawImage.texture = texture;
                    videoPlayer.targetTexture = texture;

                    rawImage.color = Color.white;

                    // Remove padding
                    rawImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)videoPlayer.width / (float)videoPlayer.height;
                }
                else if (startTime + 5.0f < Time.time)
                {
                    // A video that has not started within 5 seconds is abandoned, so a bad clip or
                    // URL cannot stall the sequence.
                    break;
                }
            }
            else if ((canBeSkipped && skipping) || !videoPlayer.isPlaying)
            {
                break;
            }

            yield return null;
        }

        startTime = Time.time;
        float endTime = startTime + innerFadeDuration;
        float volume = videoPlayer.GetDirectAudioVolume(0);
        while (endTime > Time.time)
        {
            // Rises from 0 to 1 across the fade. With duration 0.5, 0.1 s in gives 0.2.
            float blackAlpha = 1.0f - ((endTime - Time.time) / innerFadeDuration);
            rawImage.color = Color.Lerp(Color.white, Color.black, blackAlpha);

            if (videoPlayer != null)
            {
                // Audio scales by blackAlpha, so volume rises from zero as the picture darkens
                // rather than fading out.
                videoPlayer.SetDirectAudioVolume(0, volume * blackAlpha);
            }

            yield return null;
        }
        rawImage.color = Color.black;

        // A timed-out video never got a texture, so release only when one was assigned.
        if (videoPlayer.targetTexture != null)
        {
            // Release texture
            RenderTexture.ReleaseTemporary(videoPlayer.targetTexture);
            rawImage.texture = null;
            videoPlayer.targetTexture = null;
        }
    }

    void Finished()
    {
        videoPlayer.Stop();
        OnFinished.Invoke();
    }

    void IOnPlatformFailedToInitialise.OnPlatformFailedToInitialise()
    {
        // Pause the video to stop unfilled frame Update's
        videoPlayer.Pause();
    }
}
