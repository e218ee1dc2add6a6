/*
 * Polls the configured key bindings once per frame and answers edge-triggered button queries from
 * that cached state. Update moves each control's current value into its previous slot and reads a
 * fresh value for both the primary and secondary binding, so GetButtonDown, GetButton and
 * GetButtonUp compare two consecutive frames through the singleton instance. GetAxis and the
 * GetKey family skip the cache and read input live.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity runs this component's Update before scripts with default order, so the cached states are
/// already current when other components query them in the same frame.
/// </summary>
[DefaultExecutionOrder(-10000)]
public class ZS_Input : PersistentSingleton<ZS_Input>
{
    private struct KeyStates
    {
        public struct State
        {
            public float previousState;
            public float currentState;
        }

        public State primary;
        public State secondary;
    }

    private ZS_Vector3 lastMousePosition;
    private KeyStates[] keyStates;

    public static void Initialise()
    {
        if (SingletonBase<ZS_Input>.Instance == null)
        {
            new GameObject("InputManager", typeof(ZS_Input));
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        lastMousePosition = mousePosition;

        // The array is indexed by enum value rather than by position, so it must reach the largest
        // value; for values 0, 1 and 4 it gets 5 entries and slots 2 and 3 stay unused.
        int largestType = 0;
        foreach (ControlsSettings.ControlType i in EnumHelper<ControlsSettings.ControlType>.GetValues())
        {
            largestType = Mathf.Max((int) i, largestType);
        }

        keyStates = new KeyStates[largestType + 1];
    }

    protected void Update()
    {
        var allControls = EnumHelper<ControlsSettings.ControlType>.GetValues();
        OptionsContainer currentOptions = GlobalOptionsManager.CurrentOptions;

        foreach (var type in allControls)
        {
            ControlsSettings.KeyCombo combo = currentOptions.controlsSettings[type];
            
            int index = (int) type;

            // Shift before sampling: the old current value becomes previous, so Down and Up
            // queries see exactly one frame's change; swapping these two lines would make previous
            // always equal current.
            keyStates[index].primary.previousState = keyStates[index].primary.currentState;
            keyStates[index].primary.currentState = GetButtonState(combo.primary);

            keyStates[index].secondary.previousState = keyStates[index].secondary.currentState;
            keyStates[index].secondary.currentState = GetButtonState(combo.secondary);
        }

        mouseDelta = new ZS_Vector3(UnityEngine.Input.GetAxis("Mouse X"), UnityEngine.Input.GetAxis("Mouse Y"), 0);
    }

    public static ZS_Vector3 mousePosition => UnityEngine.Input.mousePosition;
    public static ZS_Vector3 mouseDelta { get; private set;}

    public static bool GetButtonDown(ControlsSettings.ControlType controlType)
    {
        ZS_Input manager = SingletonBase<ZS_Input>.Instance;
        
        int index = (int)controlType;

        // Either binding counts as a press when it goes from 0 to non-zero between the last two
        // Updates; e.g. primary 0→1 gives true even while the secondary stays held at 1.
        return (manager.keyStates[index].primary.previousState == 0 && manager.keyStates[index].primary.currentState != 0) ||
               (manager.keyStates[index].secondary.previousState == 0 && manager.keyStates[index].secondary.currentState != 0);
    }

    public static bool GetButton(ControlsSettings.ControlType controlType)
    {
        ZS_Input manager = SingletonBase<ZS_Input>.Instance;
        
        int index = (int)controlType;

        return (manager.keyStates[index].primary.currentState != 0 || manager.keyStates[index].secondary.currentState != 0);
    }
    
    public static bool GetButtonUp(ControlsSettings.ControlType controlType)
    {
        ZS_Input manager = SingletonBase<ZS_Input>.Instance;

        int index = (int) controlType;

        return (manager.keyStates[index].primary.previousState != 0 && manager.keyStates[index].primary.currentState == 0) ||
               (manager.keyStates[index].secondary.previousState != 0 && manager.keyStates[index].secondary.currentState == 0);
    }

    /// <summary>
    /// Reads bindings live, using a control's secondary only when its primary reads 0; left alone
    /// gives -1, right alone 1, both together 0.
    /// </summary>
    public static float GetAxis(ControlsSettings.ControlType lhsType, ControlsSettings.ControlType rhsType)
    {
        OptionsContainer currentOptions = GlobalOptionsManager.CurrentOptions;

        ControlsSettings.KeyCombo left = currentOptions.controlsSettings[lhsType];
        ControlsSettings.KeyCombo right = currentOptions.controlsSettings[rhsType];

        float leftState = GetButtonState(left.primary);
        if (leftState == 0)
        {
            leftState = GetButtonState(left.secondary);
        }

        float rightState = GetButtonState(right.primary);
        if (rightState == 0)
        {
            rightState = GetButtonState(right.secondary);
        }
        
        return -leftState + rightState;
    }

    public static bool GetKey(InputCode key)
    {
        return InputWrapper.GetKey(key);
    }

    public static bool GetKeyDown(InputCode key)
    {
        return InputWrapper.GetKeyDown(key);
    }

    public static bool GetKeyUp(InputCode key)
    {
        return InputWrapper.GetKeyUp(key);
    }

    private static float GetButtonState(ControlsSettings.KeyCombo.Key key)
    {
        // A binding whose modifiers and key are all zero is treated as unbound and never reports
        // pressed.
        if (key.modifier_control == 0 && key.modifier_alt == 0 && key.modifier_shift == 0 && key.key == 0)
        {
            return 0.0f;
        }

        // A modifier set to None imposes no requirement, so an extra held Ctrl, Alt or Shift does
        // not block a binding that doesn't ask for it.
        bool control = GetButtonState_ProcessModifier(KeyCode.LeftControl, KeyCode.RightControl, key.modifier_control);
        bool alt = GetButtonState_ProcessModifier(KeyCode.LeftAlt, KeyCode.RightAlt, key.modifier_alt);
        bool shift = GetButtonState_ProcessModifier(KeyCode.LeftShift, KeyCode.RightShift, key.modifier_shift);

        bool finalKey = true;
        // With no key set, the required modifiers alone decide the state.
        if (key.key != 0)
        {
            finalKey = InputWrapper.GetKey(key.key);
        }

        return control && alt && shift && finalKey ? 1 : 0;
    }

    private static bool GetButtonState_ProcessModifier(KeyCode left, KeyCode right, ControlsSettings.KeyCombo.Key.ModifierAllowed mod)
    {
        switch (mod)
        {
            case ControlsSettings.KeyCombo.Key.ModifierAllowed.None:
                return true;
            case ControlsSettings.KeyCombo.Key.ModifierAllowed.Left:
                return UnityEngine.Input.GetKey(left);
            case ControlsSettings.KeyCombo.Key.ModifierAllowed.Right:
                return UnityEngine.Input.GetKey(right);
        }

        throw new ArgumentOutOfRangeException($"Given enum of {mod} is invalid");
    }
}
