/*
 * Keeps a fixed board of four score rows and fills them from player connection events. A new
 * player takes the first empty row. When a player leaves, the rows below move up so the filled
 * rows stay together at the top. The prefab row itself serves as the first row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ZS_StatsTabUI : ZS_MonoBehaviour,
	ZS_IOnPlayerConnectionChanged
{
	[SerializeField]
	private ZS_StatsTabElementUI playerRowPrefab;

	List<ZS_StatsTabElementUI> players;

	protected void Awake()
	{
		this.players = new List<ZS_StatsTabElementUI>(4);

		this.players.Add(playerRowPrefab);
		// Three clones join the prefab to give four rows, and scale is reset to one on each clone.
		for (int a = 1; a < 4; a++)
		{
			this.players.Add(Instantiate(this.playerRowPrefab, this.playerRowPrefab.transform.parent));
			this.players[a].transform.localScale = Vector3.one;
		}

		for (int a = 0; a < 4; a++)
		{
			this.players[a].AssignPlayerControl(null);
			// Every row starts empty, and only the first is focused.
			this.players[a].SetFocus(a == 0);

			this.players[a].gameObject.SetActive(true);
		}
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerConnectionChanged>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerConnectionChanged>(this);
		for (int a = this.players.Count, i = 0; i < a; i++)
		{
			// Rows are emptied on disable, and nothing in OnEnable refills them.
			this.players[i].AssignPlayerControl(null);
		}
	}

	public void OnPlayerConnectionChanged(ZS_GameManagerClient.ConnectedPlayer player, EPlayerStatus status)
	{
		switch (status)
		{
			case EPlayerStatus.Connected:
				{

					// If all four rows are taken, the new player gets no row.
					for (int a = this.players.Count, i = 0; i < a; i++)
					{
						if (this.players[i].TargetPlayer == null)
						{
							this.players[i].AssignPlayerControl(player);
							return;
						}
					}


				}
				return;


			case EPlayerStatus.Disconnected:
				{
					for (int a = this.players.Count, i = 0; i < a; i++)
					{
						if (this.players[i].TargetPlayer == player)
						{
							// Later rows move up one at a time until an empty one is met. With A,
							// B, C and an empty fourth row, B leaving gives A, C and two empty
							// rows.
							for (int j = i + 1; j < a; j++)
							{
								if (this.players[j].TargetPlayer == null)
								{
									this.players[j - 1].AssignPlayerControl(null);
									break;
								}
								this.players[j - 1].AssignPlayerControl(this.players[j].TargetPlayer);
							}
							// The last row is cleared as well, for the case where every row was
							// full and no empty row was met.
							this.players[a - 1].AssignPlayerControl(null);

							return;
						}
					}
					return;
				}
				
			case EPlayerStatus.Invalid:
				break;
			default:
				// Invalid is ignored, and any other status throws.
				throw new System.ArgumentException(status.ToString());
		}
	}
}
