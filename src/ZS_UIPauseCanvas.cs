using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Pause menu overlay. Shown and hidden through the ZS_IOnPauseGame callback rather than directly
/// by its own buttons.
/// </summary>
public class ZS_UIPauseCanvas : MonoBehaviour, ZS_IOnPauseGame
{
	// Token: 0x06000452 RID: 1106 RVA: 0x0001A8A0 File Offset: 0x00018AA0
	protected void Awake()
	{
		this.resumeButton.ClickEvent.AddListener(new UnityAction(this.ResumePressed));
		this.optionButton.ClickEvent.AddListener(new UnityAction(this.OptionsPressed));
		this.leaveButton.ClickEvent.AddListener(new UnityAction(this.LeaveMatchPressed));
		this.serverButton.ClickEvent.AddListener(new UnityAction(this.ServerButtonPressed));
		this.exitButton.ClickEvent.AddListener(new UnityAction(this.ExitGamePressed));

		// Options
		this.optionsMenuBackButton.ClickEvent.AddListener(() => this.OptionsBackPressed());
		
		// Server controls
		this.serverConsoleMenuBackButton.ClickEvent.AddListener(() => this.ServerConsoleBackPressed());

		// Initial state
		this.mainWindow.EnableInstantly(false);
		// All three panels start hidden without a fade so nothing flashes on screen before the
		// first pause.
		this.optionsCanvasGroup.EnableInstantly(false);
		this.serverControlsCanvasGroup.EnableInstantly(false);
	}

	// Token: 0x06000453 RID: 1107 RVA: 0x0001A96B File Offset: 0x00018B6B
	protected void OnValidate()
	{
	}

	// Token: 0x06000454 RID: 1108 RVA: 0x0001A96D File Offset: 0x00018B6D
	private void ResumePressed()
	{
		// Resume goes through the pause callback so every listener, this canvas included, unpauses
		// together.
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPauseGame>.ShouldCall())
		{
			ZS_IOnPauseGameHelper.Call(false);
		}
	}

	// Token: 0x06000455 RID: 1109 RVA: 0x0001A984 File Offset: 0x00018B84
	private void OptionsPressed()
	{
		// Options and the pause panel swap places; the main window stays visible behind both.
		this.pauseCanvasGroup.Enable(false);
		this.optionsCanvasGroup.Enable(true);
	}

	// Token: 0x06000456 RID: 1110 RVA: 0x0001A999 File Offset: 0x00018B99
	private void OptionsBackPressed()
	{
		this.pauseCanvasGroup.Enable(true);
		this.optionsCanvasGroup.Enable(false);
	}

	// Token: 0x06000457 RID: 1111 RVA: 0x0001A9B4 File Offset: 0x00018BB4
	private void LeaveMatchPressed()
	{
		ZS_GameManagerClient.Exit();
	}

	// Token: 0x06000458 RID: 1112 RVA: 0x0001A9BB File Offset: 0x00018BBB
	private void ServerButtonPressed()
	{
		this.pauseCanvasGroup.Enable(false);
		this.serverControlsCanvasGroup.Enable(true);
	}

	// Token: 0x06000459 RID: 1113 RVA: 0x0001A9D0 File Offset: 0x00018BD0
	private void ServerConsoleBackPressed()
	{
		this.pauseCanvasGroup.Enable(true);
		this.serverControlsCanvasGroup.Enable(false);
	}

	// Token: 0x0600045A RID: 1114 RVA: 0x0001A9EB File Offset: 0x00018BEB
	private void ExitGamePressed()
	{
		// Disconnect runs before quitting so the server sees the client leave.
		ZS_ServerManagment.Instance.ClientDisconnect();
		Debug.Log("Quiting through pause menu");
		ApplicationWrapper.Quit();
	}

	// Token: 0x0600045B RID: 1115 RVA: 0x0001AA06 File Offset: 0x00018C06
	protected void OnEnable()
	{
		// Registered only while enabled, so a disabled canvas never receives pause changes.
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPauseGame>(this);
	}

	// Token: 0x0600045C RID: 1116 RVA: 0x0001AA0E File Offset: 0x00018C0E
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPauseGame>(this);
	}

	// Token: 0x0600045D RID: 1117 RVA: 0x0001AA16 File Offset: 0x00018C16
	void ZS_IOnPauseGame.OnPauseGame(bool pausing)
	{
		// The main window and pause panel follow the pause state together.
		this.mainWindow.Enable(pausing);
		this.pauseCanvasGroup.Enable(pausing);

		// On unpause, sub-panels are closed too, so the next pause always opens on the main pause
		// panel.
		if (!pausing)
		{
			this.optionsCanvasGroup.Enable(false);
			this.serverControlsCanvasGroup.Enable(false);
		}
	}

	// Token: 0x04000567 RID: 1383
	[SerializeField]
	private CanvasGroupTransition mainWindow;

	// Token: 0x04000568 RID: 1384
	[SerializeField]
	private MainMenuButton resumeButton;

	// Token: 0x04000569 RID: 1385
	[SerializeField]
	private MainMenuButton optionButton;

	// Token: 0x0400056A RID: 1386
	[SerializeField]
	private MainMenuButton leaveButton;

	// Token: 0x0400056B RID: 1387
	[SerializeField]
	private MainMenuButton serverButton;

	// Token: 0x0400056C RID: 1388
	[SerializeField]
	private MainMenuButton exitButton;
	
	[Header("Options Menu")]
	
	[SerializeField]
	private CanvasGroupTransition pauseCanvasGroup;

	[SerializeField]
	private CanvasGroupTransition optionsCanvasGroup;

	[SerializeField]
	private MainMenuButton optionsMenuBackButton;

	[SerializeField]
	private CanvasGroupTransition serverControlsCanvasGroup;

	[SerializeField]
	private MainMenuButton serverConsoleMenuBackButton;
}
