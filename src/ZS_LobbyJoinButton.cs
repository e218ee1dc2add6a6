/*
 * Enables a join button while a lobby entry is hovered or selected, and joins the selected server
 * when pressed. Selection and hover arrive as lobby events and are cached in two fields, which are
 * cleared on every activation; UpdateStatus recomputes whether the button takes clicks after each
 * change. Open servers are joined at once with an empty password. Protected servers first show a
 * password prompt, and its OK callback joins with the typed password.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_LobbyJoinButton : ZS_UIElement
{
    private ZS_LobbyEntry selectedEntry;
    private ZS_LobbyEntry hoveredEntry;

    private MainMenuButton button;
    [SerializeField] private ZS_MenuManager mainMenuController;

    #region ZS_UIElement
    protected override void OnInitialse()
    {
        base.OnInitialse();

        GetComponent(out button);
        button.ClickEvent.AddListener(JoinButtonPressed);
        
        ListenForEvent<ZS_LobbyEvent_EntrySelected>(EntrySelected);
        ListenForEvent<ZS_LobbyEvent_EntryHovered>(EntryHovered);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        selectedEntry = null;
        hoveredEntry = null;

        UpdateStatus();
    }
    #endregion

    private void UpdateStatus()
    {
        // Hovering alone enables clicks, but JoinButtonPressed acts only on selectedEntry, so a
        // press with nothing selected does nothing.
        if (hoveredEntry)
        {
            button.ClicksAccepted = true;
            return;
        }

        if (selectedEntry)
        {
            button.ClicksAccepted = true;
            return;
        }

        button.ClicksAccepted = false;
    }

    private void EntryHovered(ZS_LobbyEvent_EntryHovered entryHovered)
    {
        // An unhover event clears the cached entry, whichever entry it names.
        hoveredEntry = entryHovered.hovered ? entryHovered.entry : null;
        UpdateStatus();
    }

    private void EntrySelected(ZS_LobbyEvent_EntrySelected entrySelected)
    {
        selectedEntry = entrySelected.entry;
        UpdateStatus();
    }
    
    private void JoinButtonPressed()
    {
        if (selectedEntry != null)
        {
            if (!selectedEntry.IsProtected)
            {
                mainMenuController.JoinServer(selectedEntry.ServerId,"");
                return;
            }
            
            AlertManager.ShowInternalJoinServer(selectedEntry.ServerName, JoinOnCancel, JoinOnOk);
        }
    }
    
    private void JoinOnCancel()
    {

    }
    
    /// <summary>
    /// Reads selectedEntry when OK is pressed, not when the prompt was opened.
    /// </summary>
    private void JoinOnOk(string password)
    {
        mainMenuController.JoinServer(selectedEntry.ServerId, password);
    }
}
