/*
 * Handles the game-over screen. OnGameOver runs once per death: it locks the player camera onto an
 * orbiting rig above the death position, submits the run's results to the leaderboard, plays a
 * sound and fills in the survived-for text. Update turns the rig while a camera lock is held, and
 * OnGameFinished releases the lock and hides the rig.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_NewInputSystemRequesterGameOverManager : ZS_NewInputSystemRequester, ZS_IOnGameFinished, ZS_IOnGameOver
{
	[SerializeField]
	private UnityEngine.AudioSource gameOverSound;
	[SerializeField]
	private Text survivedForTextElement;
	[SerializeField]
	private LocalisedString survivedForString;
	[SerializeField]
	private DatabaseValueFloat initialDelay;

	/// <summary>
	/// Non-null only between OnGameOver and OnGameFinished; Update and OnGameFinished both test it
	/// to know whether the orbit is running.
	/// </summary>
	private PlayerCameraObject playerCameraObject;
	[SerializeField]
	private Transform rotationTransform;
	[SerializeField]
	private Transform cameraTransform;
	[SerializeField]
	private DatabaseValueFloat rotateSpeed;
	[SerializeField]
	private DatabaseValueFloat cameraTransitionTime;
	/// <summary>
	/// Makes the requester active and keeps OnGameOver from running its steps a second time.
	/// </summary>
	private bool isPlayerDead;

	public override bool IsRequesterActive
	{
		get
		{
			return isPlayerDead;
		}
	}

	protected void Awake() {
		// The rig stays hidden until a game over shows it.
		rotationTransform.gameObject.SetActive(false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameFinished>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameOver>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameFinished>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameOver>(this);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void Update() {
		if (playerCameraObject != null) {
			var euler = rotationTransform.localEulerAngles;
			// Uses unscaled time so the orbit keeps turning when timeScale is 0. Example: a
			// rotateSpeed of 30 over a 0.5 s frame adds 15 degrees.
			euler.y += Time.unscaledDeltaTime * rotateSpeed;
			rotationTransform.localEulerAngles = euler;
		}
	}

	void ZS_IOnGameFinished.OnGameFinished()
	{
		if (playerCameraObject != null) {
			rotationTransform.gameObject.SetActive(false);
			playerCameraObject.UnlockCamera(false);
			// Clearing the reference stops Update's rotation and makes later calls skip this
			// block.
			playerCameraObject = null;
		}
	}

	void ZS_IOnGameOver.OnGameOver(ZS_Vector3 position)
	{
		if (!isPlayerDead) {
			rotationTransform.gameObject.SetActive(true);

			playerCameraObject = SingletonBase<ZS_PlayerCamera>.Instance.GetCameraLock;
			playerCameraObject.LockCamera(cameraTransform, cameraTransitionTime);

			// The orbit centre sits one unit above the reported position.
			rotationTransform.position = position + new Vector3(0f, 1, 0);

			isPlayerDead = true;

			var currentPlayer = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer;

			// Fields tied to the current player are sent as -1 when there is no current player.
			SimpleSingleton<LeaderboardManager>.Instance.SetLeaderboard(
				SingletonBase<ZS_LevelInformationObject>.Instance.LevelInformation,
				SingletonBase<ZS_LevelInformationObject>.Instance.Difficulty,
				UnityUtilities.BuildType(),
				PlatformIntegrationBase.Matchmaking.IsOnline ? LeaderboardManager.EGamePlayMode.Multi : LeaderboardManager.EGamePlayMode.Single,
				SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave,
				currentPlayer == null ? -1 : currentPlayer.killCount,
				currentPlayer == null ? -1 : Mathf.FloorToInt(currentPlayer.cash.Value),
				currentPlayer == null ? -1 : SingletonBase<ZS_ServerManagment>.Instance.GetSkillContainer(currentPlayer.connectedPlayer.identity, true).ClassID);

			gameOverSound.Play();

			ZS_WaveSystemClient waveSystemClient = SingletonBase<ZS_WaveSystemClient>.Instance;
			if (waveSystemClient != null) {
				string stringTemp = survivedForString;
				// The localised text is used as a format string, and the wave number fills its {0}
				// slot.
				survivedForTextElement.text = string.Format(stringTemp, waveSystemClient.CurrentWave);
			}
		}
	}

}
