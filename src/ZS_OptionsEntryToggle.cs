/*
 * Options row for an on/off setting. Clicking its button writes the opposite of getState through
 * setState, and UpdateSettings lights the button while the setting is true. Both delegates come
 * from Initialise.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZS_OptionsEntryToggle : ZS_OptionsEntrySingle
{
    [SerializeField]
    private MainMenuButton button = null;

    private Func<bool> getState = null;
    private Action<bool> setState = null;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        button.ClickEvent.AddListener(()=> Toggled());
    }

    private void Toggled()
    {
        // Reads the setting at click time instead of caching it, so it always flips the current
        // value.
        setState(!getState());
    }

    public void Initialise(string text, string tooltip, Func<bool> getState, Action<bool> setState, Func<bool> isActive)
    {
        BaseInitialise(text, tooltip, isActive);

        this.setState = setState;
        this.getState = getState;
    }

    public override void UpdateSettings()
    {
        base.UpdateSettings();

        var state = getState();
        button.SetTargetAlpha(state ? 1 : 0);
    }
}
