/*
 * Hooks the back button during initialisation so that pressing it saves the player's skill
 * container.
 */
using UnityEngine;

public class ZS_SkilTreeUIManager : ZS_UIElement
{
    [SerializeField]
    private MainMenuButton backButton;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        backButton.ClickEvent.AddListener(this.OnBackPressed);
    }

    private void OnBackPressed()
    {
        ZS_SkillManager.GetPlayerSkillContainer().Save();
    }
}
