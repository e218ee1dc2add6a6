/*
 * Maintains the console's list of connected-player rows by reacting to connection-change
 * callbacks. A hidden template row is cloned when a player connects and the clone is destroyed
 * when that player disconnects. The component listens only while enabled, and each enable starts
 * from an empty list, so rows reflect only connection events received since the last enable.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ZS_GameServerConsole_ConnectedPlayers : MonoBehaviour, ZS_IOnPlayerConnectionChanged
{

    [SerializeField]
    private ZS_GameServerConsole_ConnectedPlayerEntry prefab;


    /// <summary>
    /// Holds the live clones only; the template row is never added, so clearing this list never
    /// destroys it.
    /// </summary>
    private List<ZS_GameServerConsole_ConnectedPlayerEntry> entries = new List<ZS_GameServerConsole_ConnectedPlayerEntry>();


    protected void Awake()
    {
        // Only clones are shown; the template stays inactive but remains the source for
        // Instantiate.
        this.prefab.gameObject.SetActive(false);
    }

    protected void OnEnable()
    {
        // Rows left over from an earlier enable are destroyed, because disconnects that happened
        // while disabled were never received.
        foreach (ZS_GameServerConsole_ConnectedPlayerEntry entry in this.entries)
        {
            Destroy(entry.gameObject);
        }
        this.entries.Clear();

        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }


    public void OnPlayerConnectionChanged(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
    {
        switch (status)
        {
            case EPlayerStatus.Connected:
                this.PlayerConnected(player);
                break;
            case EPlayerStatus.Disconnected:
                this.PlayerDisconnected(player);
                break;
            // Statuses other than Connected and Disconnected throw.
            default:
                throw new System.NotImplementedException();
        }
    }

    private void PlayerConnected(ZS_GameManagerClient.ConnectedPlayer player)
    {
        // Cloning under the template's parent puts the new row in the same layout container.
        ZS_GameServerConsole_ConnectedPlayerEntry entry = Instantiate(this.prefab, this.prefab.transform.parent);
        // The player is assigned before the row is activated, so the row's first Update reads an
        // assigned player.
        entry.AssignPlayer(player);
        entry.gameObject.SetActive(true);

        this.entries.Add(entry);
    }

    private void PlayerDisconnected(ZS_GameManagerClient.ConnectedPlayer player)
    {
        foreach (ZS_GameServerConsole_ConnectedPlayerEntry entry in this.entries)
        {
            // Rows are matched with the == operator on ConnectedPlayer, and only the first match
            // is removed.
            if (entry.ConnectedPlayer == player)
            {
                this.entries.Remove(entry);
                Destroy(entry.gameObject);
                // Leaving the loop right after Remove is required, because a List enumerator
                // throws if it continues after the list has changed.
                break;
            }
        }
    }
}
