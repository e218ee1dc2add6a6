/*
 * Plays and stops the intro timeline once at wake-up. While enabled, it listens through the global
 * callback system for the server starting the game, and then loads the level named in the level
 * information it receives.
 */
using UnityEngine;
using UnityEngine.Playables;

public class ZS_IntroChopper : ZS_MonoBehaviour, ZS_IOnServerStartGame
{
    [SerializeField]
    private Transform toKeep;
    [SerializeField]
    private Transform toDelete;

    [SerializeField]
    private PlayableDirector director;

    [SerializeField]
    private Transform chopper;

    private ZS_LevelInformation loading;

    protected void Awake()
    {
        // This fixes a bug where the nested timelines won't do the first frame correctly.
        director.Play();
        director.Stop();
    }

    protected void OnEnable()
    {
        // Registration is paired with removal in OnDisable, so a disabled or destroyed intro no
        // longer triggers a scene load.
        GlobalCallbackSystem.RegisterCallback<ZS_IOnServerStartGame>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnServerStartGame>(this);
    }

    public void ChopperReachedMaxPoint()
    {
        
    }

    public void OnServerStartGame(ZS_LevelInformation levelInformation)
    {
        ZS_SceneManager.LoadScene(levelInformation.level);
    }
}
