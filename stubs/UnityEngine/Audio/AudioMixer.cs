// Stand-in for the engine's UnityEngine.Audio mixer types: groups and snapshots by name, exposed float parameters kept and read back; nothing is mixed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        /// <summary>A mixer with its "Master" group and "Snapshot" snapshot, as a new mixer asset has; the host adds the rest.</summary>
        public AudioMixer()
        {
            AddGroup("Master");
            AddSnapshot("Snapshot");
        }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        internal AudioMixerSnapshot m_CurrentSnapshot;

        /// <summary>Stand-in call: adds a group by its path below the master ("Master/Music/UI").</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var group = new AudioMixerGroup(this, path);
            m_Groups.Add(group);
            return group;
        }

        /// <summary>Stand-in call: adds a snapshot by name; the first is the current one.</summary>
        public AudioMixerSnapshot AddSnapshot(string snapshotName)
        {
            var snapshot = new AudioMixerSnapshot(this) { name = snapshotName };
            m_Snapshots.Add(snapshot);
            if (m_CurrentSnapshot == null) m_CurrentSnapshot = snapshot;
            return snapshot;
        }

        /// <summary>Any parameter the game sets is taken as exposed; true when it was set.</summary>
        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return m_Parameters.TryGetValue(name, out value); }

        public bool ClearFloat(string name) { return m_Parameters.Remove(name); }

        /// <summary>The groups whose path contains the given part ("Master" matches all; "Master/Music" its subtree).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return m_Groups.Where(g => g.m_Path.IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) { return m_Snapshots.FirstOrDefault(s => s.name == name); }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = 0;
            for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
            if (snapshots.Length > 0) m_CurrentSnapshot = snapshots[best];
        }
    }

    public partial class AudioMixerGroup : Object
    {
        internal readonly string m_Path;

        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            m_Path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>A group read from its own asset file, which names its mixer.</summary>
        AudioMixerGroup() { m_Path = ""; }

        public AudioMixer audioMixer { get; private set; }
    }

    public partial class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }

        public AudioMixer audioMixer { get; private set; }

        /// <summary>The mixer moves to this snapshot; no fade is simulated.</summary>
        public void TransitionTo(float timeToReach) { audioMixer.m_CurrentSnapshot = this; }
    }
}
