/*
 * Wraps the host-room chat input field. Each frame it compares the field's focus with the last
 * value seen and raises a focus-changed event only when it differs. Finished edits and
 * PostChatMessage events both become send requests. Sending raises the text, clears the field and
 * re-activates it for the next message; empty text sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ZS_HostRoom_Chat : ZS_UIElement
{
    [SerializeField]
    private InputField chatInput;

    [SerializeField]
    private bool sendMessageOnEnd = true;

    private bool isFocused;
    protected override void OnInitialse()
    {
        base.OnInitialse();

        chatInput.onEndEdit.AddListener(arg0 => ChatEnded(chatInput));

        ListenForEvent<ZS_HostRoomEvent_ForceChatFocus>(OnEvent_ForceChatFocus);
        ListenForEvent<ZS_HostRoomEvent_PostChatMessage>(OnEvent);
    }

    private void Update()
    {
        UpdateFocus();
    }

    private void UpdateFocus()
    {
        bool focused = chatInput.isFocused;
        if (focused != isFocused)
        {
            CallEvent(new ZS_HostRoomEvent_ChatBoxFocusChanged(focused));
            isFocused = focused;
        }
    }

    private void OnEvent_ForceChatFocus(ZS_HostRoomEvent_ForceChatFocus message)
    {
        if (message.isFocused)
        {
            chatInput.ActivateInputField();
        }
        else
        {
            chatInput.DeactivateInputField();
        }
        // Re-checks focus right away instead of leaving it to the next Update.
        UpdateFocus();
    }

    private void OnEvent(ZS_HostRoomEvent_PostChatMessage message)
    {
        SendMessage();
    }

    public void ChatEnded(InputField input)
    {
        // With sendMessageOnEnd off, ending an edit keeps the text in the field until a
        // PostChatMessage event sends it.
        if (sendMessageOnEnd)
        {
            SendMessage();
        }
    }

    private void SendMessage()
    {
        string input = chatInput.text;
        if (input.Length > 0)
        {
            CallEvent(new ZS_HostRoomEvent_RequestMessageSend(input));
            chatInput.text = "";
            chatInput.ActivateInputField();
        }
    }
}
