using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides or shows the HUD canvases on request and clears the player UI when the tracked player
/// dies.
/// </summary>
public class ZS_HUDManager : Singleton<ZS_HUDManager>, ZS_IOnPlayerDied, ZS_IOnEnableHUD
{
	// References to elements we are going to show.
	[SerializeField]
	private ZS_PlayerUI playerUI;

	// In here we have all the things we want to disable/re-activate for
	// things like loading.
	[SerializeField]
	private RectTransform[] transformToEnable;

	// Canvases to show and hide.
	[SerializeField]
	private Canvas[] showableCanvases;

	// Current player.
	private ZS_PlayerControl currentPlayerControl;

	// Register events.
	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnEnableHUD>(this);
	}

	// Unregister all events.
	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnEnableHUD>(this);
		// Dropping the player here means a death reported while disabled is not matched to a stale
		// player.
		currentPlayerControl = null;
	}

	// We want to change out (for instance) health bars to player..
	public ZS_PlayerUI AssignPlayer(ZS_PlayerControl player)
	{
		playerUI.AssignPlayerControl(player);
		currentPlayerControl = player;
		return playerUI;
	}

	// Enable all the elements - this simply calls out the call back.
	public static void EnableUI(ZS_HudElement[] elements)
	{
		// Calls out only when there are listeners registered for that callback.
		if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnHudElementEnabled>.ShouldCall())
		{
			ZS_IOnHudElementEnabledHelper.Call(elements, true);
		}
	}

	// IZS_OnPlayerDied.
	void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
	{
		// Deaths of other players leave the HUD untouched.
		if(player == currentPlayerControl)
		{
			// Note we are dead.
			playerUI.AssignPlayerControl(null);
			playerUI.Activate(false);

			// We will no-longer be notified of health changes.
			currentPlayerControl = null;
		}
	}

	// IZS_OnEnableHUD.
	void ZS_IOnEnableHUD.OnEnableHUD(bool enable)
	{
		foreach(Canvas canvas in showableCanvases)
		{
			canvas.enabled = enable;
		}
	}
}
