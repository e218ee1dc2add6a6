/*
 * Plays the unload, load or cock clips through the local audio manager when the matching reload
 * stage event arrives.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_ReloadState : ZS_Behaviour_Base
{
    private ZS_LocalAudioManager audioManager;

    [SerializeField] private AudioClip[] audioUnload;
    [SerializeField] private AudioClip[] audioLoad;
    [SerializeField] private AudioClip[] audioCock;

    protected override void Awake()
    {
        base.Awake();

        // The audio manager must be on this same object; it is fetched in Awake, before the
        // listeners below can call the handlers.
        GetComponent(out audioManager);

        ListenForEvents("Reload_Unload", OnEvent_reloadUnload);
        ListenForEvents("Reload_Load", OnEvent_reloadLoad);
        ListenForEvents("Reload_Cock", OnEvent_reloadCock);
    }

    private void OnEvent_reloadUnload()
    {
        audioManager.PlayOneShot(audioUnload);
    }

    private void OnEvent_reloadLoad()
    {
        audioManager.PlayOneShot(audioLoad);
    }

    private void OnEvent_reloadCock()
    {
        audioManager.PlayOneShot(audioCock);
    }
}
