/*
 * Runs the cash tab, with one fixed row for the local player and three rows for the other players.
 * On the first enable, the other rows are copied from a hidden template. On every enable, they are
 * hidden again and the tab registers for connection events. Connecting players take the first
 * inactive row and are initialised there, and disconnecting players hide their row. After any
 * change for another player, each active row is recoloured to its player's colour. Start shows the
 * tab.
 */
using UnityEngine;

public class ZS_CashTabUI : ZS_MonoBehaviour, ZS_IOnPlayerConnectionChanged, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
    [SerializeField]
    private ZS_CashTabElementUI otherPlayerPrefab;

    [SerializeField]
    private RectTransform parentObject;

    /// <summary>
    /// Rows for other players, created once on the first enable and reused afterwards.
    /// </summary>
    private ZS_CashTabElementUI[] otherPlayers;

    [SerializeField]
    private ZS_CashTabElementUI mainPlayer;

    protected void Start()
    {
        ScoreTab(true);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        if (otherPlayers == null)
        {
            otherPlayerPrefab.gameObject.SetActive(false);
            mainPlayer.gameObject.SetActive(false);

            // Three rows are made. If a fourth other player connects, no inactive row is found, so
            // that player gets no row and nothing is logged.
            otherPlayers = new ZS_CashTabElementUI[3];
            for (int i = 0; i < otherPlayers.Length; ++i)
            {
                otherPlayers[i] = Instantiate<ZS_CashTabElementUI>(otherPlayerPrefab, otherPlayerPrefab.transform.parent);
                // Each copy moves to the front of its parent, so the rows end up in reverse
                // creation order.
                otherPlayers[i].transform.SetAsFirstSibling();
                otherPlayers[i].gameObject.SetActive(false);
            }
        }

        // All other-player rows are hidden on every enable. They reappear only through later
        // connection events.
        for (int i = 0; i < otherPlayers.Length; ++i)
        {
            otherPlayers[i].gameObject.SetActive(false);
        }

        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerConnectionChanged>(this);
    }

    public void ScoreTab(bool show)
    {
        parentObject.gameObject.SetActive(show);
    }

    public void OnPlayerConnectionChanged(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
    {
        if (player.IsCurrent)
        {
			switch (status)
			{
                case EPlayerStatus.Connected:
                    // The row is activated before Initialise, so its OnEnable reset runs first and
                    // Initialise then sets the real state.
                    mainPlayer.gameObject.SetActive(true);
                    mainPlayer.Initialise(player);
                    mainPlayer.SetColour(player.connectedPlayer.PlayerColour);
                    break;
                case EPlayerStatus.Disconnected:
                    mainPlayer.gameObject.SetActive(false);
                    break;
                default:
                    // Any status other than Connected or Disconnected throws.
                    throw new System.NotImplementedException();
            }
        }
        else
        {
            switch (status)
            {
                case EPlayerStatus.Connected:
                    for (int i = 0; i < otherPlayers.Length; ++i)
                    {
                        GameObject gameObject = otherPlayers[i].gameObject;
                        // Only inactive rows are free to take a player.
                        if (gameObject.activeSelf == false)
                        {
                            ZS_CashTabElementUI playerScore = otherPlayers[i];

                            ZS_GameManagerClient.ConnectedPlayer playerInGroup = playerScore.Player;
                            // If an inactive row still holds this same player, the error is logged
                            // and the search moves on to the next row.
                            if (playerInGroup == player)
                            {
                                DebugWrapper.LogException(string.Format("Trying to add multiple players of {0}", player), DebugWrapper.ErrorSeverity.Low);
                                continue;
                            }

                            gameObject.SetActive(true);
                            playerScore.Initialise(player);
                            break;
                        }
                    }
                    break;
                case EPlayerStatus.Disconnected:
                    for (int i = 0; i < otherPlayers.Length; ++i)
                    {
                        // Players are compared by reference, and only the first matching row is
                        // hidden.
                        if (otherPlayers[i].Player == player)
                        {
                            otherPlayers[i].gameObject.SetActive(false);
                            break;
                        }
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            // Recolours every active row, including ones not affected by this event.
            ZS_CashTabElementUI[] players = otherPlayers;
            for (int j = 0; j < players.Length; j++)
            {
                ZS_CashTabElementUI control = players[j];
                if (control.gameObject.activeSelf)
                {
                    control.SetColour(control.Player.connectedPlayer.PlayerColour);
                }
            }
        }
    }
}
