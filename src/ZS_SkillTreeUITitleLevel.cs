/*
 * Shows the player's overall level as a title, refreshing on each skill-tree refresh event and
 * once at initialisation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;


public class ZS_SkillTreeUITitleLevel : ZS_UIElement
{
    [SerializeField] Scrollbar xpBar;
    [SerializeField] Text xpText;
    [SerializeField] Text levelText;

    [SerializeField] LocalisedString locStringXP;
    [SerializeField] LocalisedString locStringLevel;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        this.ListenForEvent< ZS_UIEvent_SKillTree_Refresh >( OnEvent );

        // The handler never reads its argument, so passing null is fine.
        OnEvent( null );
    }

    void OnEvent( ZS_UIEvent_SKillTree_Refresh e )
    {
        var container = ZS_SkillManager.GetPlayerSkillContainer();

        int levels = container.GetTotalLevels();

        var formatString = (string) locStringLevel;

        // The total is shown one higher, so 0 levels reads as 1.
        levelText.text = string.Format( formatString, levels + 1 );
    }



}
