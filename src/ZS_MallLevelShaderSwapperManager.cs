using UnityEngine;

/// <summary>
/// Drives the floor dissolve: broadcasts which floor should swap materials and feeds the tracked
/// player's height to the shaders each frame.
/// </summary>
public class ZS_MallLevelShaderSwapperManager : ZS_MonoBehaviour, ZS_IOnLevelIndexChanged, ZS_IOnServerStartGame, ZS_IOnEnableFreeCam, ZS_IOnPlayerSpawned,
    ZS_IOnPlayerDied, ZS_IOnSwitchSpectator
{
    /// <summary>
    /// The global clip height read by the dissolve materials; caching the id avoids a string lookup
    /// every frame.
    /// </summary>
    private static readonly int kShaderGlobalYPos = Shader.PropertyToID("_GlobalYClip");

    private bool hasTheGameStarted;

    private bool isFreeCam;

    private ZS_PlayerControl trackedPlayer;

    protected void Awake()
    {
    }

    protected void OnEnable()
    {
        ZS_IOnPlayerSpawnedHelper.Register(this);
        ZS_IOnPlayerDiedHelper.Register(this);
        ZS_IOnSwitchSpectatorHelper.Register(this);

        ZS_IOnLevelIndexChangedHelper.Register(this);
        ZS_IOnServerStartGameHelper.Register(this);
        ZS_IOnEnableFreeCamHelper.Register(this);
    }

    protected void OnDisable()
    {
        ZS_IOnPlayerSpawnedHelper.Unregister(this);
        ZS_IOnPlayerDiedHelper.Unregister(this);
        ZS_IOnSwitchSpectatorHelper.Unregister(this);

        ZS_IOnLevelIndexChangedHelper.Unregister(this);
        ZS_IOnServerStartGameHelper.Unregister(this);
        ZS_IOnEnableFreeCamHelper.Unregister(this);
    }

    protected void LateUpdate()
    {
        // With no tracked player (before spawn, or after death and before spectating), the last
        // clip height stays in place.
        if (trackedPlayer == null)
        {
            return;
        }

        // LateUpdate runs after movement, so the clip height follows this frame's final position.
        Vector3 playerPos = trackedPlayer.transform.position;
        // Clips 2 units above the player's feet; a player standing at y = 10 clips at 12.
        Shader.SetGlobalFloat(kShaderGlobalYPos, playerPos.y + 2.0f);
    }

    /// <summary>
    /// We moved to a different level, and need to update the shaders that control this.
    /// </summary>
    /// <param name="before"></param>
    /// <param name="after"></param>
    void ZS_IOnLevelIndexChanged.OnLevelIndexChanged(int before, int after)
    {
        UpdateShaders();
    }

    /// <summary>
    /// The game started, due to the login screen no longer being needed after this point
    /// </summary>
    /// <param name="levelInformation"></param>
    void ZS_IOnServerStartGame.OnServerStartGame(ZS_LevelInformation levelInformation)
    {
        hasTheGameStarted = true;
        UpdateShaders();
    }

    /// <summary>
    /// The free camera was enabled or disabled, this also affects the shader
    /// </summary>
    /// <param name="freeCam"></param>
    void ZS_IOnEnableFreeCam.OnEnableFreeCam(bool freeCam)
    {
        isFreeCam = freeCam;
        UpdateShaders();
    }

    /// <summary>
    /// Notifies to the swapper to update, for both the free cam state and the game start
    /// </summary>
    private void UpdateShaders()
    {
        int currentLevel = SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex;
        // Dissolve is on only after the server has started the game and while free cam is off;
        // otherwise every floor goes back to normal.
        ZS_IMallLevelShaderSwapperEnableHelper.Call(hasTheGameStarted && !isFreeCam, currentLevel);
    }

    /// <summary>
    /// Sets the player for us to track for where the dissolve should occur on
    /// </summary>
    /// <param name="player">The player reference of their control class</param>
    /// <param name="isLocal">If this is the local player or not</param>
    void ZS_IOnPlayerSpawned.OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
    {
        // Only the local player is tracked; remote spawns are ignored.
        if (isLocal)
        {
            trackedPlayer = player;
        }
    }

    /// <summary>
    /// If the player is the one we're tracking, stop tracking them until we start spectator
    /// </summary>
    /// <param name="player"></param>
    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
        // Only the death of the tracked player clears tracking; other deaths leave it unchanged.
        if (trackedPlayer == player)
        {
            trackedPlayer = null;
        }
    }

    /// <summary>
    /// Switch to tracking the player being spectated
    /// </summary>
    /// <param name="nextPlayer"></param>
    void ZS_IOnSwitchSpectator.OnSwitchSpectator(ZS_PlayerControl nextPlayer)
    {
        // Replaces the tracked player unconditionally, so spectating moves the clip height to
        // whoever is being watched.
        trackedPlayer = nextPlayer;
    }
}
