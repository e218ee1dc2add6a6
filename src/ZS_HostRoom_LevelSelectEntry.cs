/*
 * One row of the level dropdown: AssignLevel stores the owning dropdown and level and shows the
 * level's display name. The button's click, enter and exit events forward to LevelSelected or
 * switch the text between idle and active colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_HostRoom_LevelSelectEntry : ZS_UIElement
{
    [SerializeField]
    private UnityEngine.UI.Text text = null;

    [SerializeField]
    private UnityEngine.Color textIdleColour = UnityEngine.Color.white;

    [SerializeField]
    private UnityEngine.Color textActiveColour = UnityEngine.Color.red;

    [SerializeField]
    private MainMenuButton mainMenuButton = null;

    private ZS_HostRoom_LevelSelect levelSelect;

    private ZS_LevelInformation levelInformation;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        mainMenuButton.ClickEvent.AddListener(Pressed);
        mainMenuButton.PointerEnterEvent.AddListener(PointerEnter);
        mainMenuButton.PointerExitEvent.AddListener(PointerExit);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Activation and deactivation both return the row to idle colour and zero button alpha, so
        // a hover highlight does not persist across openings.
        text.color = textIdleColour;
        mainMenuButton.SetTargetAlpha(0.0f);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        text.color = textIdleColour;
        mainMenuButton.SetTargetAlpha(0.0f);
    }

    public void Pressed()
    {
        // Needs AssignLevel to have run; until then levelSelect is null.
        levelSelect.LevelSelected(levelInformation);
    }

    public void PointerEnter()
    {
        text.color = textActiveColour;
    }

    public void PointerExit()
    {
        text.color = textIdleColour;
    }

    public void AssignLevel(ZS_HostRoom_LevelSelect levelSelect, ZS_LevelInformation level)
    {
        this.levelSelect = levelSelect;
        levelInformation = level;
        text.text = level.levelDisplayName;
        text.color = textIdleColour;
    }
}
