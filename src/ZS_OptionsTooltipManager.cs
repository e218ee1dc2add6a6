/*
 * Listens for ZS_OptionsEvent_ShowTooltip and copies the event's header and body strings into two
 * Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_OptionsTooltipManager : ZS_UIElement
{
    /// <summary>
    /// Both fields are assigned in the inspector, and each tooltip event replaces both texts.
    /// </summary>
    [SerializeField] private Text header, body;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_OptionsEvent_ShowTooltip>(ShowTooltipEvent);
    }

    private void ShowTooltipEvent(ZS_OptionsEvent_ShowTooltip tooltipEvent)
    {
        SetStrings(tooltipEvent.header, tooltipEvent.body);
    }

    private void SetStrings(string header, string body)
    {
        this.header.text = header;
        this.body.text = body;
    }
}
