/*
 * Draws one row of the score tab for a connected player: portrait, name, level, cash, kills, XP,
 * deaths and ping, plus a kick button for the host. ZS_StatsTabUI assigns the player through
 * AssignPlayerControl, which fills every field from the player's current values. After that,
 * global callbacks keep single fields up to date while the row is enabled, and ping is polled
 * every physics step. A null player turns the row into an empty placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_StatsTabElementUI : ZS_MonoBehaviour,
	ZS_IOnZombiesKilledCountChanged,
	ZS_IOnCashChanged,
	IOnAvatarLoaded,
	ZS_IOnXPChanged,
	ZS_IOnDeathCountChanged
{
	/// <summary>
	/// A colour pair for the row's backgrounds and value texts, with one pair for the focused row
	/// and one for the rest.
	/// </summary>
	[System.Serializable]
	private struct FocusState
	{
		public Color backgroundColour;
		public Color textColour;
	}

	[SerializeField]
	private Text[] valueTexts;

	[SerializeField]
	private Image[] backgroundImages;

	[SerializeField]
	private Image characterImage;

	[SerializeField]
	private ZS_TextObjectUI nameElement;

	[SerializeField]
	private ZS_TextObjectUI levelElement;

	[SerializeField]
	private ZS_TextObjectUI cashElement;

	[SerializeField]
	private ZS_TextObjectUI killsElement;

	[SerializeField]
	private ZS_TextObjectUI xpElement;

	[SerializeField]
	private ZS_TextObjectUI deathsElement;

	[SerializeField]
	private ZS_TextObjectUI pingElement;

	[SerializeField]
	private Button kickButton;

	[SerializeField]
	private Image currentDownState;

	[SerializeField]
	private FocusState focusState_Focusing;

	[SerializeField]
	private FocusState focusState_NotFocusing;

	/// <summary>
	/// Null while the row is an empty slot. The callbacks compare against it, and the kick button
	/// checks it before use.
	/// </summary>
	private ZS_GameManagerClient.ConnectedPlayer targetPlayer;
	private bool isInitialised;
	/// <summary>
	/// The last raw ping read, before conversion to milliseconds. Only a change from this value
	/// triggers a redraw.
	/// </summary>
	private float lastPingValue;

	public ZS_GameManagerClient.ConnectedPlayer TargetPlayer { get { return targetPlayer; } }


	protected void Awake()
	{
		Initialise();
	}

	/// <summary>
	/// Runs once, from Awake or from the first AssignPlayerControl, whichever comes first. A row
	/// can be assigned before its own Awake has run, for example while its object is inactive.
	/// </summary>
	private void Initialise()
	{
		if (isInitialised == true)
		{
			return;
		}

		isInitialised = true;

		// Start captures each label's authored text as its format string, so it must run before
		// any UpdateText.
		nameElement.Start(this);
		levelElement.Start(this);
		cashElement.Start(this);
		killsElement.Start(this);
		xpElement.Start(this);
		deathsElement.Start(this);
		pingElement.Start(this);

		SetFocus(false);

		if (kickButton != null)
		{
			kickButton.onClick.AddListener(OnKickButtonPressed);
		}
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnZombiesKilledCountChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCashChanged>(this);
		GlobalCallbackSystem.RegisterCallback<IOnAvatarLoaded>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnXPChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnDeathCountChanged>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombiesKilledCountChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCashChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<IOnAvatarLoaded>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnXPChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnDeathCountChanged>(this);
	}

	/// <summary>
	/// Ping has no callback here, so it is polled, and the label is rewritten only when the raw
	/// value changes.
	/// </summary>
	protected void FixedUpdate()
	{
		ZS_GameManagerClient.ConnectedPlayer player = TargetPlayer;

		if (player != null)
		{
			PlatformIntegration_Matchmaking.ConnectedPlayerContainer connectedPlayer = PlatformIntegrationBase.Matchmaking.GetPlayer(player.connectedPlayer.identity);
			if (connectedPlayer != null)
			{
				float ping = connectedPlayer.pingInfo.lastPing;
				if (ping != this.lastPingValue)
				{
					this.lastPingValue = ping;

					// The raw ping is taken as seconds, so 0.085 becomes 85 ms.
					UpdatePingElement(ping * 1000);
				}
			}
		}
	}

	private void UpdatePingElement(float value)
	{
		Color c;
		// Colour bands: 200 ms and up is red, 100 up to 200 is yellow, and anything lower is
		// green.
		if (value >= 200)
		{
			c = Color.red;
		}
		else if (value >= 100)
		{
			c = Color.yellow;
		}
		else
		{
			c = Color.green;
		}

		string str;
		// Below 100 ms one decimal is kept, so 85.27 shows as 85.3ms while 150.4 shows as 150ms.
		if (value < 100)
		{
			str = string.Format("{0:N1}ms", value);
		}
		else
		{
			str = string.Format("{0:N0}ms", value);
		}

		this.pingElement.UpdateText(str);
		this.pingElement.SetColour(c);
	}

	public void AssignPlayerControl(ZS_GameManagerClient.ConnectedPlayer connectedPlayer)
	{
		// Initialise comes first because this method can be called before Awake.
		Initialise();
		this.targetPlayer = connectedPlayer;

		if (connectedPlayer != null)
		{
			characterImage.color = Color.white;
			characterImage.sprite = connectedPlayer.connectedPlayer.player.GetPlayerOnlinePreview();
			nameElement.UpdateText(connectedPlayer.connectedPlayer.player.PlayerName);
			// levelElement is a struct, so it is passed by ref for the helper's changes to reach
			// this field.
			ZS_HostRoom_Player.SetPlayerLevelField(ref levelElement, connectedPlayer.connectedPlayer.identity);
			cashElement.UpdateText(connectedPlayer.cash.Value);
			killsElement.UpdateText(connectedPlayer.killCount);
			// XP is floored for display, so 12.9 shows as 12.
			xpElement.UpdateText(Mathf.FloorToInt(connectedPlayer.xp));
			deathsElement.UpdateText(connectedPlayer.deaths);

			UpdatePingElement(0);

			if (kickButton != null)
			{
				// Only the host sees kick buttons, and never on its own row.
				kickButton.gameObject.SetActive(PlatformIntegrationBase.Matchmaking.AreWeHost && !connectedPlayer.IsCurrent);
			}
		}
		else
		{
			// An empty slot hides the portrait by making it fully transparent, and it hides the
			// level label.
			this.characterImage.color = new Color(1, 1, 1, 0);
			this.levelElement.Enable(false);

			characterImage.sprite = null;
			nameElement.UpdateText("-");
			cashElement.UpdateText(0);
			killsElement.UpdateText("-");
			xpElement.UpdateText("-");
			deathsElement.UpdateText("-");
			pingElement.UpdateText("-");

			if (kickButton != null)
			{
				kickButton.gameObject.SetActive(false);
			}
		}

		// Clearing the cached ping makes the next FixedUpdate redraw any non-zero ping for the
		// newly assigned player.
		lastPingValue = 0;

		if (currentDownState != null)
		{
			currentDownState.enabled = false;
		}
	}

	private void OnKickButtonPressed()
	{
		if (targetPlayer == null)
		{
			return;
		}

		// Kicks by identity through the server manager singleton.
		SingletonBase<ZS_ServerManagment>.Instance.AdminKick(targetPlayer.connectedPlayer.identity);
	}

	void IOnAvatarLoaded.OnAvatarLoaded(PlayerIdentity player, Sprite sprite)
	{
		// Each callback updates its field only when the event concerns this row's player, matched
		// by identity. An empty row never matches.
		if (targetPlayer != null && targetPlayer.connectedPlayer.identity == player)
		{
			characterImage.sprite = sprite;
		}
	}

	void ZS_IOnZombiesKilledCountChanged.OnZombiesKilledCountChanged(PlayerIdentity player, int before, int after)
	{
		if (targetPlayer != null && targetPlayer.connectedPlayer.identity == player)
		{
			killsElement.UpdateText(after);
		}
	}

	void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
	{
		// Cash events carry the ConnectedPlayer itself, so it is compared with the row's player
		// object directly rather than by identity.
		if (targetPlayer == player)
		{
			cashElement.UpdateText(to.Value);
		}
	}

	void ZS_IOnXPChanged.OnXPChanged(PlayerIdentity player, float newAmount)
	{
		if (targetPlayer != null && targetPlayer.connectedPlayer.identity == player)
		{
			xpElement.UpdateText(Mathf.FloorToInt(newAmount));
		}
	}

	void ZS_IOnDeathCountChanged.OnDeathCountChanged(PlayerIdentity player, int deaths)
	{
		if (targetPlayer != null && targetPlayer.connectedPlayer.identity == player)
		{
			deathsElement.UpdateText(deaths);
		}
	}

	public void SetFocus(bool focused)
	{
		// Applies one colour pair to every background image and value text. ZS_StatsTabUI starts
		// with only the first row focused.
		FocusState focusState = focused ? focusState_Focusing : focusState_NotFocusing;

		foreach (Image backgroundImage in backgroundImages)
		{
			backgroundImage.color = focusState.backgroundColour;
		}

		foreach (Text text in valueTexts)
		{
			text.color = focusState.textColour;
		}
	}
}
