/*
 * Draws a two-bar comparison of one stat between a left value and a right value inside a min–max
 * range. UpdateLeftBar and UpdateRightBar store the raw value, mark that side enabled and cache a
 * fill fraction of the clamped value, but they change nothing on screen; UpdateColours then
 * applies sizes and colours. EnableLeft and EnableRight toggle a side and redraw at once. GetState
 * compares the raw values to report whether the right side is better, worse or the same.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShopSystemStatsBarUI : ZS_MonoBehaviour
{
    [SerializeField]
    private Scrollbar leftBar;
    [SerializeField]
    private Scrollbar rightBar;

    [SerializeField]
    private float minValue;
    [SerializeField]
    private float maxValue;

    [SerializeField]
    private Color normalColour = Color.white;
    [SerializeField]
    private Color goodColour = Color.green;
    [SerializeField]
    private Color badColour = Color.red;

    [SerializeField]
    private float currentLeftValue = 2;
    [SerializeField]
    private float currentRightValue = 5;

    private float currentLeftPerc;
    private float currentRightPerc;

    private bool enabledLeft;
    private bool enabledRight;

    public bool IsLeftEnabled => enabledLeft;
    public bool IsRightEnabled => enabledRight;

    public float Min => minValue;
    public float Max => maxValue;

    protected void Awake()
    {

    }

    protected override void OnValidate()
    {
        base.OnValidate();


    }

    public void UpdateLeftBar(float left)
    {
        if (!enabledLeft)
        {
            enabledLeft = true;
        }
        // The raw value is stored before clamping, so UpdateColours and GetState compare real
        // values. For example, with range 0 to 100, values 150 and 120 are both clamped to 100 for
        // the fill, but 150 still compares as higher.
        currentLeftValue = left; 

        left = Mathf.Clamp(left, minValue, maxValue);

        double percentage = UnityUtilities.CalculatePercentage(left, minValue, maxValue, false);
        currentLeftPerc = (float)percentage;
    }

    public void UpdateRightBar(float right)
    {
        if (!enabledRight)
        {
            enabledRight = true;
        }

        currentRightValue = right;

        right = Mathf.Clamp(right, minValue, maxValue);

        double percentage = UnityUtilities.CalculatePercentage(right, minValue, maxValue, false);
        currentRightPerc = (float)percentage;
    }

    public enum StatState
    {
        StateWorse,
        StateBetter,
        StateSame,
    }

    public void UpdateColours()
    {
        // When both sides are enabled, the right bar is shown and coloured good if the right value
        // is at least the left one, bad otherwise.
        if(enabledLeft && enabledRight)
        {
            rightBar.gameObject.SetActive(true);
            if (currentRightValue >= currentLeftValue)
            {
                rightBar.targetGraphic.color = goodColour;
                rightBar.size = currentRightPerc;

                leftBar.targetGraphic.color = normalColour;
                leftBar.size = currentLeftPerc;
            }
            else
            {
                // When the right value is lower, the sizes swap: rightBar takes the left fill and
                // leftBar the right fill, so rightBar is always sized from the higher raw value.
                rightBar.targetGraphic.color = badColour;
                rightBar.size = currentLeftPerc;

                leftBar.targetGraphic.color = normalColour;
                leftBar.size = currentRightPerc;
            }
        }
        else
        {
            // With at most one side enabled, only leftBar is used. It is filled from whichever
            // side is enabled (left takes precedence), or emptied to 0 when neither is.
            rightBar.gameObject.SetActive(false);
            float value = 0;
            if (enabledLeft)
            {
                value = currentLeftPerc;
            }
            else if (enabledRight)
            {
                value = currentRightPerc;
            }

            leftBar.size = value;
            leftBar.targetGraphic.color = normalColour;
        }
    }

    /// <summary>
    /// This only stores the range; cached fills are recomputed on the next UpdateLeftBar or
    /// UpdateRightBar call.
    /// </summary>
    public void SetMinMax(float min, float max)
    {
        minValue = min;
        maxValue = max;
    }

    public void EnableLeft(bool enabled)
    {
        enabledLeft = enabled;
        UpdateColours();
    }

    public void EnableRight(bool enabled)
    {
        enabledRight = enabled;
        UpdateColours();
    }

    /// <summary>
    /// A disabled side or equal raw values give StateSame. Otherwise the direction decides: left 10
    /// and right 12 is StateBetter under HigherValueIsBetter and StateWorse under
    /// LowerValueIsBetter. Any other enum value throws.
    /// </summary>
    public StatState GetState(ZS_ShopSystemStatsUI.EWhatsBetter whatsBetter)
    {
        if(!enabledLeft || !enabledRight)
        {
            return StatState.StateSame;
        }
        
        if(currentRightValue == currentLeftValue)
        {
            return StatState.StateSame;
        }

        switch (whatsBetter)
        {
            case ZS_ShopSystemStatsUI.EWhatsBetter.HigherValueIsBetter:
                if (currentRightValue >= currentLeftValue)
                {
                    return StatState.StateBetter;
                }
                else
                {
                    return StatState.StateWorse;
                }
            case ZS_ShopSystemStatsUI.EWhatsBetter.LowerValueIsBetter:
                if (currentRightValue <= currentLeftValue)
                {
                    return StatState.StateBetter;
                }
                else
                {
                    return StatState.StateWorse;
                }
            default:
                throw new System.Exception(whatsBetter.ToString());
        }

        
        
    }
}
