/*
 * Drives the chat window from the control system, switching between an idle mode that watches for
 * the start-chatting control and a chat mode. While chatting, cancel, a close request from the
 * window, or send leaves chat mode, with send posting the message first. The returned bit mask
 * marks which controls this requester reports as in use.
 */
using UnityEngine;

public class ZS_IngameChatWindowInputRequester : ZS_NewInputSystemRequester
{

    [SerializeField]
    private ZS_IngameChatWindow chatWindow;

    /// <summary>
    /// Local copy of whether chat has focus, kept in step through ForceFocus calls.
    /// </summary>
    private bool chatWindowActive;


    public override long UpdateRequester(ZS_NewInputSystemContainer container)
    {
        const ControlsSettings.ControlType TypeTypeToStartChatting = ControlsSettings.ControlType.StartChatting;
        const ControlsSettings.ControlType TypeOfSendMessage = ControlsSettings.ControlType.SendChatMessage;
        const ControlsSettings.ControlType TypeOfCancel = ControlsSettings.ControlType.CancelUI;


        long bits = base.UpdateRequester(container);

        if (chatWindowActive)
        {
            // While chatting, MaxControlBits is added to the mask on top of the base result.
            bits |= ControlsSettings.MaxControlBits();

            // Cancel or the window's own close request both unfocus the chat and reset the
            // request, so it is handled only once.
            if (container.GetButtonUp(TypeOfCancel) || chatWindow.ShouldForceClose)
            {
                chatWindow.ForceFocus(chatWindowActive = false);
                chatWindow.ShouldForceClose = false;
            }
            else if (container.GetButtonDown(TypeOfSendMessage))
            {
                // Send chat message
                chatWindow.SendMessage();
                
                chatWindow.ForceFocus(chatWindowActive = false);
                chatWindow.ShouldForceClose = false;
            }
        }
        else
        {
            // Outside chat only the start-chatting control's bit is added.
            bits |= ControlTypeExtensions.BitShift(TypeTypeToStartChatting);

            if (container.GetButtonDown(TypeTypeToStartChatting))
            {
                chatWindow.ForceFocus(chatWindowActive = true);
            }
        }

        return bits;
    }
}
