/*
 * Switches between the lobby panel and the skill tree panel with two canvas group transitions, and
 * locks itself while the local player is ready. Going back to the lobby also sends the skill tree
 * to everyone so other players see the changes. Each activation snaps back to the lobby without
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill tree button. Enables and disables the skill tree
/// </summary>
public class ZS_HostRoom_SkillTreeButton : ZS_UIElement
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<MainMenuButton> thisButton;
    [SerializeField]
    private CanvasGroupTransition skillTreeTransition;
    [SerializeField]
    private MainMenuButton skillTreeBackButton;
    [SerializeField]
    private CanvasGroupTransition lobbyTransition;
    [SerializeField]
    private Color notInteractibleColour;
    private MainMenuButton ThisButton
    {
        get
        {
            return thisButton.GetComponent;
        }
    }

    // ---------------------------------------------------------------
    // Implementation (MonoBehaviour)
    // ---------------------------------------------------------------
    #region Implementation (MonoBehaviour)

    public ZS_HostRoom_SkillTreeButton()
    {
        thisButton = new CachedComponent<MainMenuButton>(this);
    }

    #endregion

    // ---------------------------------------------------------------
    // Implementation (ZS_UIElement)
    // ---------------------------------------------------------------
    #region Implementation (ZS_UIElement)

    protected override void OnInitialse()
    {
        base.OnInitialse();

        ThisButton.ClickEvent.AddListener(ButtonPressed);
        skillTreeBackButton.ClickEvent.AddListener(BackButtonPressed);

        // Listen to the ready state
        this.ListenForEvent<ZS_HostRoomEvent_OnPlayerReadinessChanged>(OnEvent);
    }

    private void OnEvent(ZS_HostRoomEvent_OnPlayerReadinessChanged playerReadinessChanged)
    {
        if (playerReadinessChanged.connectedPlayerInformation.current)
        {
            // While ready, the button ignores clicks, stops its hover animation and takes the
            // greyed colour; becoming unready restores white and both behaviours.
            bool ready = playerReadinessChanged.connectedPlayerInformation.playerStatus == ZS_ServerManagment.CurrentPlayerStatus.Ready;
            ThisButton.ClicksAccepted = !ready;
            ThisButton.AnimatedOnHover = !ready;
            ThisButton.SetTargetColour(ready ? notInteractibleColour : Color.white);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // Instant rather than animated, so the room always opens on the lobby with the skill tree
        // hidden.
        skillTreeTransition.EnableInstantly(false);
        lobbyTransition.EnableInstantly(true);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
    }

    #endregion

    // ---------------------------------------------------------------
    // Event
    // ---------------------------------------------------------------
    #region Event

    private void ButtonPressed()
    {
        skillTreeTransition.Enable(true);
        lobbyTransition.Enable(false);
    }

    private void BackButtonPressed()
    {
        skillTreeTransition.Enable(false);
        lobbyTransition.Enable(true);

        // Update me
        SingletonBase<ZS_ServerManagment>.Instance.SendSkillTreeToEveryone();
    }

    #endregion
}
