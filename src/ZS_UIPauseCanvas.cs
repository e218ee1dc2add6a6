/*
 * Runs the in-game pause menu: a main window holding a pause panel that swaps with either an
 * options panel or a server-controls panel, each with its own back button. The pause callback
 * shows or hides the main window and the pause panel. The other buttons swap panels, leave the
 * match, or quit. Resume does not close anything itself: it raises an unpause through the global
 * callback system, and the menu closes when that callback returns here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_UIPauseCanvas : MonoBehaviour, ZS_IOnPauseGame
{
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
		// Everything starts hidden with no transition; the pause panel is not set here and is
		// instead enabled on each pause.
		this.optionsCanvasGroup.EnableInstantly(false);
		this.serverControlsCanvasGroup.EnableInstantly(false);
	}

	protected void OnValidate()
	{
	}

	private void ResumePressed()
	{
		// The unpause is raised only when the callback system reports that ZS_IOnPauseGame
		// listeners should be called.
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPauseGame>.ShouldCall())
		{
			ZS_IOnPauseGameHelper.Call(false);
		}
	}

	private void OptionsPressed()
	{
		this.pauseCanvasGroup.Enable(false);
		this.optionsCanvasGroup.Enable(true);
	}

	private void OptionsBackPressed()
	{
		this.pauseCanvasGroup.Enable(true);
		this.optionsCanvasGroup.Enable(false);
	}

	private void LeaveMatchPressed()
	{
		ZS_GameManagerClient.Exit();
	}

	private void ServerButtonPressed()
	{
		this.pauseCanvasGroup.Enable(false);
		this.serverControlsCanvasGroup.Enable(true);
	}

	private void ServerConsoleBackPressed()
	{
		this.pauseCanvasGroup.Enable(true);
		this.serverControlsCanvasGroup.Enable(false);
	}

	private void ExitGamePressed()
	{
		// The client is disconnected before the application quits.
		ZS_ServerManagment.Instance.ClientDisconnect();
		Debug.Log("Quiting through pause menu");
		ApplicationWrapper.Quit();
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPauseGame>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPauseGame>(this);
	}

	void ZS_IOnPauseGame.OnPauseGame(bool pausing)
	{
		this.mainWindow.Enable(pausing);
		this.pauseCanvasGroup.Enable(pausing);

		// Unpausing also hides both sub-panels, so the next pause opens on the main pause panel
		// even if options or server controls were left open.
		if (!pausing)
		{
			this.optionsCanvasGroup.Enable(false);
			this.serverControlsCanvasGroup.Enable(false);
		}
	}

	[SerializeField]
	private CanvasGroupTransition mainWindow;

	[SerializeField]
	private MainMenuButton resumeButton;

	[SerializeField]
	private MainMenuButton optionButton;

	[SerializeField]
	private MainMenuButton leaveButton;

	[SerializeField]
	private MainMenuButton serverButton;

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
