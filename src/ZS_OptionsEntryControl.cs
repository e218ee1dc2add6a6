/*
 * Option row for rebinding one control, with a primary and a secondary key button. A click records
 * which slot is edited and opens an alert that keeps calling UpdateInputStuff. That method
 * collects held modifiers until the first non-modifier key, then stops. OK turns the collected
 * keys into a KeyCombo.Key and stores it through the setState delegate, while UpdateSettings shows
 * both slots using getState. keysPressed, done and listeningForInput are the capture state shared
 * by these callbacks; ResetPressed clears the first two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_OptionsEntryControl : ZS_OptionsEntrySingle
{
    [SerializeField] private MainMenuButton primary;
    [SerializeField] private MainMenuButton secondary;
    private Text primaryText;
    private Text secondaryText;
    /// <summary>
    /// Both delegates come from Initialise and must be set before UpdateSettings or OK is used.
    /// </summary>
    private Func<ControlsSettings.ControlType, ControlsSettings.KeyCombo> getState;
    private Action<ControlsSettings.ControlType, ControlsSettings.KeyCombo> setState;
    private ControlsSettings.ControlType controlType;

    private enum ListeningForInput
    {
        No,
        Primary,
        Secondary
    }

    /// <summary>
    /// Chooses which slot OkPressed overwrites; it is set by the button clicks before the alert
    /// opens.
    /// </summary>
    private ListeningForInput listeningForInput;

    /// <summary>
    /// Caches each button's child Text for UpdateSettings and routes the clicks to the
    /// slot-specific modify methods.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        primaryText = primary.GetComponentInChildren<Text>();
        secondaryText = secondary.GetComponentInChildren<Text>();
        primary.ClickEvent.AddListener(() => { ModifyPrimary(); });
        secondary.ClickEvent.AddListener(() => { ModifySecondary(); });
    }

    private void ModifyPrimary()
    {
        listeningForInput = ListeningForInput.Primary;
        ModifyCommon();
    }

    private void ModifySecondary()
    {
        listeningForInput = ListeningForInput.Secondary;
        ModifyCommon();
    }

    private void ModifyCommon()
    {
        // The alert gets OkPressed, ResetPressed and UpdateInputStuff as callbacks; the alert
        // receives the Text that UpdateInputStuff rewrites.
        AlertManager.Show("Modify primary control", "NONE", AlertBase.ButtonsToShow.OK_Cancel_Reset, null,
            OkPressed, null, ResetPressed, UpdateInputStuff);
        // Starts each capture session with an empty key list and capture re-enabled.
        ResetPressed();
    }

    private void ResetPressed()
    {
        // Also wired to the alert's reset button, so the player can restart the capture without
        // closing the alert.
        keysPressed.Clear();
        done = false;
    }

    private void OkPressed()
    {
        OptionsContainer currentOptions = GlobalOptionsManager.CurrentOptions;
        // The existing combo is read first so the slot not being edited keeps its binding.
        ControlsSettings.KeyCombo lastCombo = currentOptions.controlsSettings[controlType];
        ControlsSettings.KeyCombo.Key multiCombo;

        multiCombo = new ControlsSettings.KeyCombo.Key();
        // A rebound key can be rebound again: the options give a row only to a control with a changeable key.
        multiCombo.changeable = true;

        // Modifiers are recorded only by side. Each non-modifier overwrites key, so the last one
        // in the list wins. For example, [LeftShift, A] gives modifier_shift Left and key A.
        foreach (InputCode inputCode in keysPressed)
        {
            switch (inputCode)
            {
                case InputCode.LeftControl:
                    multiCombo.modifier_control = ControlsSettings.KeyCombo.Key.ModifierAllowed.Left;
                    break;
                case InputCode.RightControl:
                    multiCombo.modifier_control = ControlsSettings.KeyCombo.Key.ModifierAllowed.Right;
                    break;
                case InputCode.LeftAlt:
                    multiCombo.modifier_alt = ControlsSettings.KeyCombo.Key.ModifierAllowed.Left;
                    break;
                case InputCode.RightAlt:
                    multiCombo.modifier_alt = ControlsSettings.KeyCombo.Key.ModifierAllowed.Right;
                    break;
                case InputCode.LeftShift:
                    multiCombo.modifier_shift = ControlsSettings.KeyCombo.Key.ModifierAllowed.Left;
                    break;
                case InputCode.RightShift:
                    multiCombo.modifier_shift = ControlsSettings.KeyCombo.Key.ModifierAllowed.Right;
                    break;

                default:
                    multiCombo.key = inputCode;
                    break;
            }
        }

        switch (listeningForInput)
        {
            case ListeningForInput.Primary:
                lastCombo.primary = multiCombo;
                break;

            case ListeningForInput.Secondary:
                lastCombo.secondary = multiCombo;
                break;

            default:
                // Reached if listeningForInput is still No when OK is pressed.
                throw new ArgumentOutOfRangeException(String.Format("The given listening mode is incorrect {0}",
                    listeningForInput));
        }

        setState(controlType, lastCombo);
        ResetPressed();
    }

    /// <summary>
    /// Keys captured in the order they were detected; this order is also the order shown in the
    /// alert text.
    /// </summary>
    private List<InputCode> keysPressed = new List<InputCode>();
    /// <summary>
    /// Set by the first non-modifier key; once set, further polling does nothing until
    /// ResetPressed.
    /// </summary>
    private bool done;

    /// <summary>
    /// Scans only in calls where some key went down, checking every InputCode in enum order. A
    /// modifier is added only if neither side of its family is already recorded, so holding both
    /// shifts records just the first found. The first held non-modifier is added, sets done and
    /// ends the scan. The text changes only when something was added, e.g. [LeftControl, S] shows
    /// "LeftControl + S".
    /// </summary>
    private void UpdateInputStuff(Text t)
    {
        if (done)
        {
            return;
        }

        bool newUpdate = false;
        if (InputWrapper.anyKeyDown)
        {
            InputCode[] values = EnumHelper<InputCode>.GetValues();
            foreach (var check in values)
            {
                bool add = true;

                if (InputWrapper.GetKey(check))
                {
                    switch (check)
                    {
                        case InputCode.LeftControl:
                        case InputCode.RightControl:
                            foreach (InputCode inputCode in keysPressed)
                            {
                                if (inputCode == InputCode.LeftControl || inputCode == InputCode.RightControl)
                                {
                                    add = false;
                                    break;
                                }
                            }

                            break;
                        case InputCode.LeftAlt:
                        case InputCode.RightAlt:
                            foreach (InputCode inputCode in keysPressed)
                            {
                                if (inputCode == InputCode.LeftAlt || inputCode == InputCode.RightAlt)
                                {
                                    add = false;
                                    break;
                                }
                            }

                            break;
                        case InputCode.LeftShift:
                        case InputCode.RightShift:
                            foreach (InputCode inputCode in keysPressed)
                            {
                                if (inputCode == InputCode.LeftShift || inputCode == InputCode.RightShift)
                                {
                                    add = false;
                                    break;
                                }
                            }

                            break;

                        default:
                            done = true;
                            break;
                    }

                    if (add)
                    {
                        newUpdate = true;
                        keysPressed.Add(check);
                        if (done)
                        {
                            break;
                        }
                    }
                }
            }
        }


        if (newUpdate && keysPressed.Count > 0)
        {
            string result = keysPressed[0].ToString();
            for (int i = 1; i < keysPressed.Count; i++)
            {
                result += " + " + keysPressed[i].ToString();
            }

            t.text = result;
        }
    }

    /// <summary>
    /// Must be called before use: it sets the label, tooltip and activity through the base class,
    /// then stores the delegates and the control this row edits.
    /// </summary>
    public void Initialise(string text, string tooltip, ControlsSettings.ControlType controlType,
        Func<ControlsSettings.ControlType, ControlsSettings.KeyCombo> getCurrentState, Action<ControlsSettings.ControlType, ControlsSettings.KeyCombo> setCurrentState, Func<bool> isActive)
    {
        BaseInitialise(text, tooltip, isActive);

        this.setState = setCurrentState;
        this.getState = getCurrentState;
        this.controlType = controlType;
    }

    public override void UpdateSettings()
    {
        base.UpdateSettings();

        // Rereads the state on every call, so the buttons show the stored binding rather than any
        // pending capture.
        var combo = getState(controlType);

        primaryText.text = combo.primary.ToString();
        secondaryText.text = combo.secondary.ToString();
    }
}
