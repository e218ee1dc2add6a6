/*
 * Shows incoming chat as a list by cloning a hidden message template for each received message,
 * and plays a notification sound each time. The list keeps at most kMaxMessages entries, oldest
 * first. A clear-history event destroys every entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class ZS_HostRoom_ChatWindow : ZS_UIElement
{
    [SerializeField]
    private ZS_HostRoom_ChatMessage prefab;

    #region Audio
    [SerializeField]
    private AudioCollection messageReceivedNotifications;

    [SerializeField]
    private AudioMixerGroup messageReceivedNotificationsGroup;

    #endregion

    private const int kMaxMessages = 50;

    private List<ZS_HostRoom_ChatMessage> chatMessages = new List<ZS_HostRoom_ChatMessage>(kMaxMessages);

    protected override void OnInitialse()
    {
        base.OnInitialse();

        prefab.gameObject.SetActive(false);

        ListenForEvent<ZS_HostRoomEvent_OnMessageReceived>(OnEvent_OnMessageReceived);
        ListenForEvent<ZS_HostRoomEvent_ClearChatHistory>(OnEvent);

        // Five sound instances are reserved up front for the notification collection in its mixer
        // group.
        ZS_UISoundManager.ReserveInstances(messageReceivedNotifications, messageReceivedNotificationsGroup, 5);
    }

    private void OnEvent(ZS_HostRoomEvent_ClearChatHistory message)
    {
        foreach (var chatMessage in chatMessages)
        {
            Destroy(chatMessage.gameObject);
        }

        chatMessages.Clear();
    }

    private void OnEvent_OnMessageReceived(ZS_HostRoomEvent_OnMessageReceived message)
    {
        ZS_UISoundManager.Play(messageReceivedNotifications, this);
        var newMessage = Instantiate(prefab, prefab.transform.parent);
        newMessage.SetMessage(message.owner, message.message);
        newMessage.SetColour(message.color);
        newMessage.gameObject.SetActive(true);
        chatMessages.Add(newMessage);

        // Trims from the front so the oldest messages go first: with 50 kept, the 51st message
        // removes entry 0 and leaves 50.
        while (chatMessages.Count > kMaxMessages)
        {
            Destroy(chatMessages[0].gameObject);
            chatMessages.RemoveAt(0);
        }
    }
}
