// Stand-in for the engine's UnityEngine.AudioSource, AudioClip, AudioListener and AudioSettings: play state and playback time advance with the frame loop; no sound is made.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// Playback time advances with the scaled Time.deltaTime in AdvanceAll, so Time.timeScale slows
    /// or stops it, unlike Unity's audio, which runs on its own clock.
    /// </summary>
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed partial class AudioClip : Object
    {
        float[] m_Data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored, and the clip is always an in-memory buffer of zeros.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) return false;
            // Reading stops at the clip's end and leaves the rest of data as it was, where Unity
            // wraps around to the clip's start; SetData below does the same.
            for (int i = 0; i < data.Length && offsetSamples * channels + i < m_Data.Length; i++) data[i] = m_Data[offsetSamples * channels + i];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) return false;
            for (int i = 0; i < data.Length && offsetSamples * channels + i < m_Data.Length; i++) m_Data[offsetSamples * channels + i] = data[i];
            return true;
        }
    }

    public sealed partial class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();
        static bool s_Hooked;

        AudioClip m_Clip;
        float m_Time;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        float m_Delay;
        bool m_Playing;
        bool m_Paused;
        readonly List<float> m_OneShotEnds = new List<float>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playing the clip, or a one-shot still sounding, and not paused.</summary>
        public bool isPlaying { get { return isActiveAndEnabled && !m_Paused && (m_Playing || m_OneShotEnds.Count > 0); } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f; }
        }

        public int timeSamples
        {
            get { return m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0; }
            set { time = m_Clip != null && m_Clip.frequency > 0 ? value / (float)m_Clip.frequency : 0f; }
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (!CanPlay() || m_Clip == null) return;
            if (m_Playing && !m_Paused) m_Time = 0f;
            m_Delay = Mathf.Max(0f, delay);
            m_Playing = true;
            m_Paused = false;
            Track();
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            m_OneShotEnds.Add(Time.time + clip.length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch)));
            Track();
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShotEnds.Clear();
        }

        public void Pause() { if (m_Playing || m_OneShotEnds.Count > 0) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        /// <summary>Plays the clip from a new object at the point, destroyed once the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        void Track()
        {
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(AdvanceAll);
        }

        /// <summary>Once a frame: playing sources move on by the frame's time; clips that end stop unless they loop.</summary>
        static void AdvanceAll()
        {
            foreach (AudioSource s in s_Playing.ToList())
            {
                if (s == null) { s_Playing.Remove(s); continue; }
                if (!s.isActiveAndEnabled || s.m_Paused || (AudioListener.pause && !s.ignoreListenerPause)) continue;
                s.m_OneShotEnds.RemoveAll(t => t <= Time.time);
                if (s.m_Playing) s.Advance(Time.deltaTime);
                if (!s.m_Playing && s.m_OneShotEnds.Count == 0) s_Playing.Remove(s);
            }
        }

        void Advance(float dt)
        {
            if (m_Delay > 0f) { m_Delay -= dt; return; }
            if (m_Clip == null) { m_Playing = false; return; }
            float length = m_Clip.length;
            // Negative pitch still moves time forward here, by its absolute value, whereas Unity
            // plays the clip backwards.
            m_Time += dt * Mathf.Abs(m_Pitch);
            if (m_Time < length) return;
            if (loop && length > 0f) m_Time %= length;
            else { m_Playing = false; m_Time = 0f; }
        }
    }

    public sealed partial class AudioListener : Behaviour
    {
        static float s_Volume = 1f;

        public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }

    public static partial class AudioSettings
    {
        /// <summary>
        /// Fixed here; Unity reports the output device's rate.
        /// </summary>
        public static int outputSampleRate { get { return 48000; } }

        /// <summary>The audio clock: the frame loop's unscaled time.</summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
