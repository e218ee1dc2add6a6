/*
 * Groups the window, graphics, sound, game and controls settings into one serializable value.
 * OptionsContainer_Saveable wraps it in a class for serialising.
 */
using System;
using UnityEngine;

[Serializable]
public struct OptionsContainer {

    /// <summary>
    /// Marked non-serialized, so the preset is not written or read with the other settings.
    /// </summary>
    [NonSerialized]
    public GraphicsPreset graphicsPreset;

    public WindowSettings windowSettings;
    public GraphicsSettings graphicsSettings;
    public SoundSettings soundSettings;
    public GameSettings gameSettings;
    public ControlsSettings controlsSettings;

    public override string ToString() {
        return EnumHelper<GraphicsPreset>.GetName(graphicsPreset);
    }
};

[Serializable]
public class OptionsContainer_Saveable {
    public OptionsContainer options;
}
