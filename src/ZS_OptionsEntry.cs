/*
 * Base for option rows. BaseInitialise stores the row's label text as its Id, its tooltip and an
 * optional activity predicate. OnSelected(true) raises a ShowTooltip event with Id as header and
 * the tooltip as body.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ZS_OptionsEntry : ZS_UIElement
{
    [SerializeField] private Text label;
    public string Id { get; private set; }
    /// <summary>
    /// With no predicate supplied, the entry always reports itself active.
    /// </summary>
    public bool IsActive => isActive == null || isActive();
    private Func<bool> isActive;
    private string tooltip;

    protected override void OnInitialse()
    {
        base.OnInitialse();
    }

    /// <summary>
    /// Initialise runs before the fields are assigned, and the label text doubles as the entry's
    /// Id.
    /// </summary>
    protected void BaseInitialise(string text, string tooltip, Func<bool> isActive)
    {
        Initialise();
        Id = text;
        this.tooltip = tooltip;
        label.text = text;
        this.isActive = isActive;
    }

    /// <summary>
    /// Shows or hides the GameObject; this does not change the IsActive predicate.
    /// </summary>
    public void UpdateActivity(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public virtual void UpdateSettings()
    {
    }

    public virtual void Refresh()
    {
    }

    /// <summary>
    /// Deselection raises nothing, so a shown tooltip stays until another entry is selected.
    /// </summary>
    protected void OnSelected(bool selected)
    {
        if (selected)
        {
            ZS_OptionsEvent_ShowTooltip @event = new ZS_OptionsEvent_ShowTooltip(Id, tooltip);
            CallEvent(@event);
        }
    }
}
