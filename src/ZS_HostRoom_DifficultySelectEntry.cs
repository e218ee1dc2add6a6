/*
 * One row of the difficulty dropdown: AssignDifficulty gives it a difficulty, its owner, an icon
 * and a label, and the button's click, enter and exit events route to Pressed and the text-colour
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_HostRoom_DifficultySelectEntry : ZS_UIElement
{
    [SerializeField]
    private UnityEngine.UI.Image preview = null;

    [SerializeField]
    private UnityEngine.UI.Text text = null;

    [SerializeField]
    private UnityEngine.Color textIdleColour = UnityEngine.Color.white;

    [SerializeField]
    private UnityEngine.Color textActiveColour = UnityEngine.Color.red;

    [SerializeField]
    private MainMenuButton mainMenuButton = null;

    private ZS_LevelInformation.Difficulty difficulty;
    [SerializeField]
    private ZS_HostRoom_DifficultySelect difficultySelect;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        // Listeners are added once here. Pressed relies on AssignDifficulty having run first,
        // since it calls the stored owner.
        mainMenuButton.ClickEvent.AddListener(Pressed);
        mainMenuButton.PointerEnterEvent.AddListener(PointerEnter);
        mainMenuButton.PointerExitEvent.AddListener(PointerExit);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Each activation and deactivation resets the row to idle colour and zero button alpha, so
        // no hover colour carries over when the dropdown reopens.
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
        difficultySelect.LevelSelected(difficulty);
    }

    public void PointerEnter()
    {
        text.color = textActiveColour;
    }

    public void PointerExit()
    {
        text.color = textIdleColour;
    }

    public void AssignDifficulty(ZS_HostRoom_DifficultySelect difficultySelect, ZS_LevelInformation.Difficulty difficulty, Sprite sprite)
    {
        this.difficulty = difficulty;
        this.difficultySelect = difficultySelect;
        this.preview.sprite = sprite;
        this.text.text = ZS_HostRoom_DifficultySelect.DifficultyToLoc(difficulty);
    }
}
