using Random = UnityEngine.Random;
using UnityEngine;

/// <summary>
/// Class that's assigned to Fire event, randomly plays
/// a cocking sound from a collection, timed to finish when the next shot is due.
/// </summary>
public class ZS_ItemEventBehaviour_PlayCockingSound : ZS_ItemEventBehaviour_Fire
{
    [SerializeField] private ZS_LocalAudioManager audioManager;
    [SerializeField] private AudioCollection cockingSounds;
    [SerializeField] private ZS_WeaponTrigger trigger;

    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Fire", OnEvent_fireStart);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void OnEvent_fireStart()
    {
        // A random index from 0 up to Length, excluding Length.
        AudioClip c = cockingSounds[RandWrapper.RandomExclusive(0, cockingSounds.Length)];

        // The clip is offset so it ends when the next shot is due. A clip longer than the shot
        // delay gives a negative value.
        float playTime = trigger.ShotDelay();
        audioManager.PlayOneShot(c,
            playTime - c.length);
    }
}
