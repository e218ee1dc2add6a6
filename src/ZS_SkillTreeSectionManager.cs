/*
 * Builds one class's skill-tree panel and keeps its numbers current. On initialisation it reads
 * the class from ZS_SkillManager, applies its background and icon, places each skill at its
 * SkillTreePosition in a 3 by 6 grid, then links connections in a second pass. Level, free points,
 * XP and the XP bar come from the player's skill container and are redrawn on every
 * ZS_UIEvent_SKillTree_Refresh. The three buttons change that container, then raise the same event
 * so all listeners update together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;


public class ZS_SkillTreeSectionManager : ZS_UIElement
{
    /// <summary>
    /// The base XP for one press; the modifier keys multiply it, so with both keys held one press
    /// gives 100 × 10 × 10 = 10000.
    /// </summary>
    [SerializeField] int
        giveXp = 100,
        giveXpShiftMultiplier = 10,
        giveXpControlMultiplier = 10;


    [SerializeField] int classID;
    [SerializeField] ZS_SkillTreeGridManager gridManager;
    
    [SerializeField] Text sectionTitle;
    [SerializeField] Text currentLevelField;
    [SerializeField] Text currentXpField;
    [SerializeField] Text currentPointsField; // Free
    [SerializeField] Scrollbar xpBar;


    [SerializeField] LocalisedString currentLevelString;
    [SerializeField] LocalisedString currentXpString;
    [SerializeField] LocalisedString currentPointsString;

    [SerializeField] Button giveXPButton;
    [SerializeField] Button giveLevelButton;
    [SerializeField] Button resetButton;

    [SerializeField] Image backgroundImage;
    [SerializeField] Image skillIcon;


    const int gridWidth = 3;
    const int gridHeight = 6;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        var skillClass = ZS_SkillManager.GetClass( classID );
        var skills = skillClass.skills;

        backgroundImage.sprite = skillClass.backgroundInfo.backgroundImage;
        float sc = skillClass.backgroundInfo.scale;
        backgroundImage.transform.localScale = new Vector3( sc, sc, sc );
        skillIcon.sprite = skillClass.backgroundInfo.icon;


        // The grid has to exist before elements are added, and each skill's SkillTreePosition must
        // fall inside these 3 by 6 cells.
        gridManager.Initialise( gridWidth, gridHeight );

        // Create Skill Buttons
        foreach( var skill in skills )
        {
            var pos = skill.SkillTreePosition;

            gridManager.CreateElement( pos.x, pos.y, skill );
        }


        // Create “Connections”
        foreach( var skill in skills )
        {
            var pos = skill.SkillTreePosition;

            // This is a separate pass so that every skill element already exists when a cell's
            // connections are worked out.
            gridManager.UpdateConnections( pos.x, pos.y );
        }

        
        UpdateChildElementList();


        // The listener is added before the first UpdateValues, so refreshes raised from now on
        // reach this panel.
        this.ListenForEvent< ZS_UIEvent_SKillTree_Refresh >( OnEvent );

        giveXPButton.onClick.AddListener( OnGiveXPButtonPressed );
        giveLevelButton.onClick.AddListener( OnGiveLevelButtonPressed );
        resetButton.onClick.AddListener( OnResetButtonPressed );


        UpdateValues();



        sectionTitle.text = ZS_SkillManager.GetLocalisedClassName( classID );

    }

    void UpdateValues()
    {
        var container = ZS_SkillManager.GetPlayerSkillContainer();

        int classLevel = container.GetLevel( classID );


        // Each text is written only while its own GameObject is active (activeSelf ignores
        // parents).
        if( currentLevelField.gameObject.activeSelf )
        {
            var formatString = currentLevelString;
            string levelText = string.Format( formatString, classLevel );

            currentLevelField.text = levelText;
        }


        if( currentPointsField.gameObject.activeSelf )
        {
            var formatString = currentPointsString;
            int freePoints = container.GetFreePoints( classID );
            string freePointsText = string.Format( formatString, freePoints );

            currentPointsField.text = freePointsText;
        }

        int currentXp = container.GetXP( classID );
        // The XP needed for the next level serves both as the denominator in the XP text and as
        // the top of the bar's range.
        int nextXP = ZS_SkillContainer.GetXPForLevelIndividual( classLevel + 1 );

        if( currentXpField.gameObject.activeSelf )
        {            
            string xpText = string.Format( currentXpString, currentXp, nextXP );

            currentXpField.text = xpText;
        }


        {
            // This places currentXp between 0 and nextXP for the bar fill, and is computed even
            // when the bar is hidden.
            float percentage = UnityUtilities.CalculatePercentage( currentXp, 0, nextXP, true );

            if( xpBar.gameObject.activeSelf )
            {
                xpBar.size = percentage;
            }
        }
    }


    void OnEvent( ZS_UIEvent_SKillTree_Refresh e )
    {
        UpdateValues();
    }

    void OnGiveXPButtonPressed()
    {
        int xp = giveXp;

        // The two modifiers stack multiplicatively.
        if( ZS_Input.GetKey( InputCode.LeftShift ) )
        { 
            xp *= giveXpShiftMultiplier;
        }

        if( ZS_Input.GetKey( InputCode.LeftControl ) )
        { 
            xp *= giveXpControlMultiplier;
        }

        var container = ZS_SkillManager.GetPlayerSkillContainer();
        container.XPGained( classID, xp );

        // The refresh event reaches this panel's OnEvent and any other listeners.
        CallEvent( new ZS_UIEvent_SKillTree_Refresh() );
    }

    void OnGiveLevelButtonPressed()
    {
        var container = ZS_SkillManager.GetPlayerSkillContainer();

        // This grants the whole XP figure returned for the next level, not the gap between that
        // figure and current XP.
        int xpNeeded = ZS_SkillContainer.GetXPForLevelIndividual( container.GetLevel( classID ) + 1 );

        container.XPGained( classID, xpNeeded );

        CallEvent( new ZS_UIEvent_SKillTree_Refresh() );
    }

    void OnResetButtonPressed()
    {
        var container = ZS_SkillManager.GetPlayerSkillContainer();

        // Only this class is reset, skills first and then XP.
        container.ResetSkills( classID );
        container.ResetXP( classID );

        
        CallEvent( new ZS_UIEvent_SKillTree_Refresh() );
    }


}
