/*
 * Defines the sound volumes as a value type that can be read by SoundType. It also defines an
 * asset that holds arrays of audio mixer groups for master volume, pausing, UI and music, plus a
 * wrapper asset for authoring SoundSettings. The mixer asset is reached through a static Instance
 * method. That method loads it from Resources on first use and keeps the result in a static field,
 * so later calls reuse the same object.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public struct SoundSettings {

    public float masterVolume;
    public float musicVolume;
    public float effectVolume;
    public float uiVolume;

    /// <summary>
    /// Maps each of the four handled SoundType keys to its field. Any other key throws
    /// ArgumentOutOfRangeException instead of returning a default.
    /// </summary>
    public float this[SoundType key] {
        get {
            switch (key) {
                case SoundType.MasterVolume: {
                    return masterVolume;
                }
                case SoundType.MusicVolume: {
                    return musicVolume;
                }
                case SoundType.EffectVolume: {
                    return effectVolume;
                }
                case SoundType.UIVolume: {
                    return uiVolume;
                }
                default: {
                    throw new ArgumentOutOfRangeException(string.Format("The given key of {0} is not dealt with", key));
                }
            }
        }
    }

#region  OverrideOperator
    /// <summary>
    /// These overrides only forward to the base, so equality stays the default field-by-field value
    /// comparison. ToString gives the type name.
    /// </summary>
    public override bool Equals(object obj) {
        return base.Equals(obj);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public override string ToString() {
        return base.ToString();
    }

    /// <summary>
    /// Equal only when all four volumes match exactly as floats.
    /// </summary>
    public static bool operator ==(SoundSettings lhs, SoundSettings rhs) {
        return lhs.Equals(rhs);
    }

    public static bool operator !=(SoundSettings lhs, SoundSettings rhs) {
        return !lhs.Equals(rhs);
    }
    #endregion
}

[CreateAssetMenu(fileName = "sound_mixer_container.asset", menuName = "SoundMixerContainer")]
public class SoundMixerContainer : SharedScriptableObject {
    /// <summary>
    /// The arrays are set in the inspector, and the properties return them directly rather than
    /// copies.
    /// </summary>
    [SerializeField]
    private AudioMixerGroup[] mixerGroupMasterVolume;

    [SerializeField]
    private AudioMixerGroup[] mixerGroupPausing;

    [SerializeField]
    private AudioMixerGroup[] mixerGroupUI;

    [SerializeField]
    private AudioMixerGroup[] mixerGroupMusic;

    /// <summary>
    /// Cached on first load and shared by every caller.
    /// </summary>
    private static SoundMixerContainer sInstance;

    public AudioMixerGroup[] MasterVolume {
        get => mixerGroupMasterVolume;
    }

    public AudioMixerGroup[] Pausing {
        get => mixerGroupPausing;
    }

    public AudioMixerGroup[] UI {
        get => mixerGroupUI;
    }

    public AudioMixerGroup[] Music {
        get => mixerGroupMusic;
    }

    /// <summary>
    /// Loads the asset named "SoundMixerContainer" from a Resources folder. If it is missing, null
    /// is returned and the cache stays null, so the next call tries the load again.
    /// </summary>
    public static SoundMixerContainer Instance() {
        if (sInstance == null) {
            sInstance = Resources.Load<SoundMixerContainer>("SoundMixerContainer");
        }

        return sInstance;
    }
}

[CreateAssetMenu(fileName = "SoundSettings.asset", menuName = "ZombieSurvival/Options/SoundSettings")]
[Serializable]
public class SoundSettingsScriptable : ScriptableObject {
    public SoundSettings settings;
}
