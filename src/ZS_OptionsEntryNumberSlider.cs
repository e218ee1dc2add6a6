/*
 * Options row that edits a numeric setting with a slider and a tick box. It reads and writes the
 * setting only through the getState and setState delegates given to Initialise, so Initialise must
 * run before the other members are used. Scroll and the tick box push values out through setState.
 * UpdateSettings pulls the value back in, moves the slider, formats the value text, and lights the
 * tick box while the value is above zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_OptionsEntryNumberSlider : ZS_OptionsEntryMulti
{
    [SerializeField] private Slider slider = null;
    [SerializeField] private Text valueText = null;

    [SerializeField] private MainMenuButton tickBox = null;
    [SerializeField] private ImageTransition top = null;
    [SerializeField] private ImageTransition bottom = null;

    public enum NumberType
    {
        Integer,
        Float,
    }

    private Func<float> getState = null;

    private Action<float> setState = null;

    private string valueFormat;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        tickBox.ClickEvent.AddListener(OnTickBoxPressed);
    }

    /// <summary>
    /// Writes the slider's current value to the setting.
    /// </summary>
    public void Scroll()
    {
        setState(slider.value);
    }

    public void Initialise(string text, string tooltip, string format, Vector2 range, Func<float> getCurrentState, Action<float> setCurrentState, NumberType numberType, Func<bool> isActive)
    {
        BaseInitialise(text, tooltip, isActive);

        setState = setCurrentState;
        getState = getCurrentState;

        valueFormat = format;

        // Integer mode rounds the bounds as well; for example, range (0.4, 10.6) becomes 0 to 11
        // with whole-number steps.
        slider.minValue = range.x;
        slider.maxValue = range.y;

        switch (numberType)
        {
            case NumberType.Integer:
                slider.wholeNumbers = true;
                slider.minValue = Mathf.Round(slider.minValue);
                slider.maxValue = Mathf.Round(slider.maxValue);
                break;
            case NumberType.Float:
                slider.wholeNumbers = false;
                break;
            default:
                // Any other enum value throws.
                throw new NotImplementedException(string.Format("{0} not implemented", numberType));
        }
    }

    /// <summary>
    /// Acts as an on/off switch: a positive value becomes 0, and zero or less becomes 1.
    /// </summary>
    void OnTickBoxPressed()
    {
        if(slider.value > 0)
            setState(0);
        else
            setState(1);
    }

    public override void UpdateSettings()
    {
        base.UpdateSettings();

        slider.value = getState();
        // valueFormat is a string.Format pattern that receives the slider value as {0}.
        valueText.text = string.Format(valueFormat, slider.value);

        tickBox.SetTargetAlpha(slider.value > 0 ? 1 : 0);
    }
}
