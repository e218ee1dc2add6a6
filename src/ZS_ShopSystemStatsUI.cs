/*
 * One row of the stat comparison. It maps its assigned stat type to a weapon stat getter, pushes
 * the value into a two-sided bar, and shows it in a label with a better or worse icon. AssignStat
 * must run before UpdateStat, because it sets the stat type, the better direction and the bar
 * range. Each UpdateStat refreshes the icon, the label colour and the bar colours from the bar's
 * comparison. OnReset disables both bar sides.
 */
using System;
using CountryConstants;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ZS_ShopSystemStatsUI : ZS_UIElement
{
    [SerializeField]
    private Image statIcon;
    [SerializeField]
    private ZS_TextObjectUI nameElement;
    [SerializeField]
    private ZS_TextObjectUI valueElement;
    [SerializeField]
    private ZS_ShopSystemStatsBarUI barElement;

    [SerializeField]
    private Image stateBetter;
    [SerializeField]
    private Image stateWorse;

    private ZS_StatsContainer.Stat statType;
    private UnityUtilities.EApplyAlgorithm applyAlgorithm;
    private EWhatsBetter whatsBetter;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        nameElement.Start(this);
        valueElement.Start(this);
    }

    /// <summary>
    /// Appends the stat key to the object's name. The current icon is kept when either the Image or
    /// the container's sprite is missing.
    /// </summary>
    public void AssignStat(ZS_StatsContainer statContainer)
    {
        gameObject.name += statContainer.text.Key;
        if (statIcon != null && statContainer.sprite != null)
        {
            statIcon.sprite = statContainer.sprite;
        }
        statType = statContainer.stat;
        applyAlgorithm = statContainer.statAlgorithm;

        whatsBetter = statContainer.whatsBetter;

        nameElement.UpdateText(statContainer.text.GetLocalisation());

        valueElement.format = "{1}" + statContainer.valueFormat;
        barElement.SetMinMax(statContainer.rangeMin, statContainer.rangeMax);
    }

    public void UpdateStat(ZS_WeaponBase weapon, EStatSide statSide, int level)
    {
        // A null weapon leaves the value at 0, which still enables that bar side. A stat type
        // without a case throws.
        float statValue = 0;
        if (weapon != null)
        {
            switch (statType)
            {
                case ZS_StatsContainer.Stat.Damage:
                    statValue = weapon.GetStat_Damage(level);
                    break;
                case ZS_StatsContainer.Stat.AmmoCount:
                    statValue = weapon.GetStat_MaxAmmo(level);
                    break;
                case ZS_StatsContainer.Stat.ReloadSpeed:
                    statValue = weapon.GetStat_ReloadSpeed(level);
                    break;
                case ZS_StatsContainer.Stat.ShotSpeed:
                    statValue = weapon.GetStat_ShotsPerSecond(level);
                    break;
                case ZS_StatsContainer.Stat.Range:
                    statValue = weapon.GetStat_Range(level);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        switch (statSide)
        {
            case EStatSide.Left:
                barElement.UpdateLeftBar(statValue);
                // The label shows the left value unless a right value is shown for comparison.
                if (!barElement.IsRightEnabled)
                {
                    valueElement.UpdateText(statValue, "+");
                }
                break;
            case EStatSide.Right:
                // The right side always drives the label. In the stats manager this side holds the
                // shop item, so a comparison shows the shop value rather than the equipped one.
                barElement.UpdateRightBar(statValue);
                valueElement.UpdateText(statValue, "+");
                break;
            default:
                throw new NotImplementedException(statSide.ToString());
        }

        UpdateBar();
    }

    private void UpdateBar()
    {
        // Worse gives a red label and the worse icon, better gives a green label and the better
        // icon, and same gives a white label with neither icon. The bar colours are redrawn last.
        switch (barElement.GetState(whatsBetter))
        {
            case ZS_ShopSystemStatsBarUI.StatState.StateWorse:
                stateBetter.gameObject.SetActive(false);
                stateWorse.gameObject.SetActive(true);
                valueElement.SetColour(Color.red);
                break;
            case ZS_ShopSystemStatsBarUI.StatState.StateBetter:
                stateBetter.gameObject.SetActive(true);
                stateWorse.gameObject.SetActive(false);
                valueElement.SetColour(Color.green);
                break;
            case ZS_ShopSystemStatsBarUI.StatState.StateSame:
                stateBetter.gameObject.SetActive(false);
                stateWorse.gameObject.SetActive(false);
                valueElement.SetColour(Color.white);
                break;
        }

        barElement.UpdateColours();
    }

    protected override void OnReset()
    {
        base.OnReset();

        barElement.EnableLeft(false);
        barElement.EnableRight(false);
    }

    public enum EWhatsBetter
    {
        HigherValueIsBetter = 0,
        LowerValueIsBetter = 1,
    }

    public enum EStatSide
    {
        Left= 0,
        Right = 1,
    }
}
