/*
 * Shows and hides an in-game chat panel, keeping it open for a set time after a message arrives or
 * is sent, and indefinitely while focused for typing. Received network messages restart the timer
 * and open the panel; a send request passes the text to server management and unfocuses. Update
 * closes the panel once the timer runs out and there is no forced focus. ShouldForceClose is read
 * and reset by the input requester, which uses it to leave chat mode.
 */
using UnityEngine;

public class ZS_IngameChatWindow : ZS_UIElement, ZS_IOnNetworkMessageReceived
{

    [SerializeField]
    private CanvasGroupTransition parent;

    [SerializeField]
    private CanvasGroupTransition chatTextTransition;

    [SerializeField]
    private CanvasGroupTransition backgroundTransition;

    /// <summary>
    /// Seconds, measured on unscaled time, that the panel stays open after a message is received.
    /// </summary>
    [SerializeField]
    private float stayActiveFor_OnMessageReceive = 10.0f;

    [SerializeField]
    private float stayActiveFor_OnMessageSend = 4.0f;

    [SerializeField]
    private ZS_IngameChatWindowInputRequester requester;


    public bool ShouldForceClose { get; set; }

    /// <summary>
    /// Unscaled time at which Update closes the panel, unless chat is focused.
    /// </summary>
    private float deactiveAt;
    private bool isActive;

    private bool forcedFocus;


    protected override void OnInitialse()
    {
        base.OnInitialse();

        this.parent.EnableInstantly(false);

        // Focus changes reported by event update forcedFocus, which stops the timeout from closing
        // the panel.
        this.ListenForEvent<ZS_HostRoomEvent_ChatBoxFocusChanged>(this.OnEvent);
        this.ListenForEvent<ZS_HostRoomEvent_RequestMessageSend>(this.OnEvent_RequestMessageSend);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        GlobalCallbackSystem.RegisterCallback<ZS_IOnNetworkMessageReceived>(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnNetworkMessageReceived>(this);
    }

    private void Update()
    {
        // Unscaled time keeps the timeout running while the game's time scale is changed or zero.
        if (this.isActive && !this.forcedFocus && this.deactiveAt <= Time.unscaledTime)
        {
            this.Deactivate();
            // Set after closing so the input requester also leaves chat mode on its next update.
            this.ShouldForceClose = true;
        }
    }


    private void OnEvent(ZS_HostRoomEvent_ChatBoxFocusChanged message)
    { 
        if (this.forcedFocus != message.isFocused)
        {
            this.forcedFocus = message.isFocused;
        }
    }

    public void ForceFocus(bool isFocused)
    {
        if (isFocused)
        {
            // Only focusing opens the panel; unfocusing leaves it to the timeout.
            this.Activate();
        }

        this.chatTextTransition.Enable(isFocused);
        this.backgroundTransition.Enable(isFocused);
        this.forcedFocus = isFocused;
        // Any pending close request is cleared whenever focus is set, so a caller that needs one
        // must set it afterwards.
        this.ShouldForceClose = false;

        this.CallEvent(new ZS_HostRoomEvent_ForceChatFocus(isFocused));
    }


    private void OnEvent_RequestMessageSend(ZS_HostRoomEvent_RequestMessageSend message)
    {
        if (null != SingletonBase<ZS_ServerManagment>.Instance)
        {
            SingletonBase<ZS_ServerManagment>.Instance.ClientSendMessage(message.message);
        }

        // Unfocusing first matters, because ForceFocus clears ShouldForceClose, which is set again
        // two lines below.
        this.ForceFocus(false);
        // The panel stays visible for the send delay, 4 seconds by default, after the text is
        // sent.
        this.deactiveAt = Time.unscaledTime + this.stayActiveFor_OnMessageSend;
        this.ShouldForceClose = true;
    }

    private void Activate()
    {
        // While a game manager exists and its game has not started, the panel is not opened and
        // isActive stays false.
        if (null != SingletonBase<ZS_GameManagerClient>.Instance && !SingletonBase<ZS_GameManagerClient>.Instance.IsGameStarted)
        {
            return;
        }

        this.isActive = true;
        this.parent.Enable();
    }

    private void Deactivate()
    {
        this.isActive = false;
        this.parent.Disable();
    }


    void ZS_IOnNetworkMessageReceived.OnNetworkMessageReceived(string owner, string message, Color color)
    {
        // Each new message pushes the close time to now plus the receive delay, 10 seconds by
        // default.
        this.deactiveAt = Time.unscaledTime + this.stayActiveFor_OnMessageReceive;
        this.Activate();

        this.CallEvent(new ZS_HostRoomEvent_OnMessageReceived (owner, message, color));

        // A close request is raised only while the user is not typing, so an incoming message does
        // not cancel input in progress.
        if (!this.forcedFocus)
        {
            this.ShouldForceClose = true;
        }
    }

    public void SendMessage()
    {
        // Raises a post request event; the message is sent to the network only when a
        // RequestMessageSend event comes back.
        this.CallEvent(new ZS_HostRoomEvent_PostChatMessage());
    }
}
