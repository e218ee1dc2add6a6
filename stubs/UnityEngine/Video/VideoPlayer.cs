// Stand-in for the engine's UnityEngine.Video: a player whose time runs with the frame loop through its clip's length; no picture or sound is decoded.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; internal set; }
        public uint width { get; internal set; }
        public uint height { get; internal set; }
    }

    // Only clips can be read: a URL source never becomes ready, as with a stream that cannot be opened.
    public sealed class VideoPlayer : Behaviour
    {
        static readonly List<VideoPlayer> s_Players = new List<VideoPlayer>();
        static bool s_Hooked;

        float[] m_Volumes = { 1f };

        public VideoPlayer()
        {
            s_Players.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(AdvanceAll);
        }

        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public bool playOnAwake { get; set; } = true;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Setting time in Unity seeks the video; here it only stores the number, which AdvanceAll
        /// then moves on.
        /// </summary>
        public double time { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public uint width { get { return source == VideoSource.VideoClip && clip != null ? clip.width : 0u; } }
        public uint height { get { return source == VideoSource.VideoClip && clip != null ? clip.height : 0u; } }

        bool Readable { get { return source == VideoSource.VideoClip && clip != null; } }

        /// <summary>
        /// Unity prepares asynchronously and raises prepareCompleted later; here isPrepared is set
        /// at once.
        /// </summary>
        public void Prepare() { isPrepared = Readable; }

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
            if (trackIndex >= m_Volumes.Length) System.Array.Resize(ref m_Volumes, trackIndex + 1);
            m_Volumes[trackIndex] = volume;
        }

        public float GetDirectAudioVolume(ushort trackIndex) { return trackIndex < m_Volumes.Length ? m_Volumes[trackIndex] : 1f; }

        static void AdvanceAll()
        {
            s_Players.RemoveAll(p => p.m_Destroyed);
            foreach (VideoPlayer p in s_Players.ToArray())
            {
                if (!p.isPlaying || !p.isActiveAndEnabled) continue;
                p.time += Time.deltaTime;
                if (p.time >= p.clip.length)
                {
                    p.time = p.clip.length;
                    p.isPlaying = false;
                }
            }
        }
    }
}
