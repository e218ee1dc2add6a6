/*
 * Plays the configured equip clip as a one-shot through the sibling audio manager whenever the
 * Equip_Grab event arrives.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_EquipState : ZS_Behaviour_Base
{
    private ZS_LocalAudioManager audioManager;

    [SerializeField] private AudioClip equipSound;

    protected override void Awake()
    {
        base.Awake();
        GetComponent(out audioManager);
        ListenForEvents("Equip_Grab", OnEvent_equipGrab);
    }

    private void OnEvent_equipGrab()
    {
        audioManager.PlayOneShot(equipSound);
    }
}
