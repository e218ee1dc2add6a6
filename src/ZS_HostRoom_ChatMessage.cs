/*
 * One chat line: it shows the sender's name and the message text, and paints both in the same
 * colour given by the chat window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_ChatMessage : ZS_UIElement
{
    [SerializeField]
    private Text playerName;

    [SerializeField]
    private Text message;

    protected override void OnInitialse()
    {
        base.OnInitialse();
    }

    public void SetMessage(string owner, string message)
    {
        playerName.text = owner;
        this.message.text = message;
    }

    public void SetColour(Color color)
    {
        playerName.color = color;
        message.color = color;
    }
}
