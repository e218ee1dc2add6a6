/*
 * Holds the window mode, vsync, resolution and refresh rate as a serializable value.
 */
using System;

[Serializable]
public struct WindowSettings {
    public bool windowed;
    public bool vsync;

    public int resolutionWidth;
    public int resolutionHeight;

    public int refreshRate;

#region  OverrideOperator
    /// <summary>
    /// Uses the default value-type Equals, so all five fields must match.
    /// </summary>
    public static bool operator ==(WindowSettings lhs, WindowSettings rhs) {
        return lhs.Equals(rhs);
    }

    public static bool operator !=(WindowSettings lhs, WindowSettings rhs) {
        return !lhs.Equals(rhs);
    }
    #endregion
}
