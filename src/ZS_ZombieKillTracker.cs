/*
 * Detects kill streaks. Each zombie death credited to an owner with ZS_PlayerControl is
 * timestamped into a fixed-capacity history, and then the kill targets are checked in array order.
 * A target fires when its last count kills happened within its time window and its cooldown has
 * passed. In offline play, firing can start slow motion and play a random clip. In any mode,
 * firing restarts that target's cooldown, and only the first matching target fires for each kill.
 */
using System;
using UnityEngine;

public class ZS_ZombieKillTracker : ZS_MonoBehaviour, ZS_IOnZombieDied
{
    [Serializable]
    private class KillTarget
    {
        public int count;
        public float time;
        public bool slowmo;
        public AudioCollection audioClips;
        public float cooldown;

        [HideInInspector]
        public float availableFrom;
    }

    private struct Kill
    {
        public float time;
    }

    private ManagedStackArray< StackArray_10< Kill >, Kill >    killHistory;

    [SerializeField]
    private KillTarget[]    killTargets;
    [SerializeField]
    private AudioSource     audioSource;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnZombieDied>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombieDied>(this);
    }

    void ZS_IOnZombieDied.OnZombieDied(ZS_ZombieController zombie, DeathCircumstance death)
    {
        // Deaths of removed zombies, and kills whose owner lacks ZS_PlayerControl, are ignored.
        if (death.removed == false && death.ownerPlayer != null && death.ownerPlayer.GetComponent<ZS_PlayerControl>() != null)
        {
            // When the history is full, the oldest kill is dropped so the newest kills stay in
            // order at the end.
            if (killHistory.Length == killHistory.MaxLength)
            {
                killHistory.RemoveAt(0);
            }
            killHistory.Add(new Kill { time = Time.time });

            UpdateKills();
        }
    }

    private void UpdateKills()
    {
        float currentKnownTime = Time.time;

        foreach( var target in killTargets )
        {
            // A count larger than the history's capacity can never be met. The count must also be
            // at least 1, because a count of 0 would index one past the last kill.
            if( killHistory.Length >= target.count )
            {
                if( target.availableFrom <= currentKnownTime )
                {
                    var lastKill = killHistory[killHistory.Length - 1];

                    // This is the oldest of the last count kills. With 5 kills and a count of 3 it
                    // is index 2, so the window spans indexes 2 to 4.
                    var previousKillPosition = killHistory.Length - target.count;
                    var previousKill = killHistory[ previousKillPosition ];

                    if (lastKill.time - previousKill.time <= target.time)
                    {
                        //Success!

                        if (PlatformIntegrationBase.Matchmaking.IsOffline == true)
                        {
                            if (target.slowmo == true)
                            {
                                ZS_SlowMoManager.StartSlowMo(5.0f);
                            }

                            if (target.audioClips.Length > 0)
                            {
                                audioSource.PlayOneShot(RandWrapper.Random(target.audioClips));
                            }
                        }

                        // The cooldown is set even online, where the effects are skipped. Because
                        // of the break, targets listed earlier take priority.
                        target.availableFrom = currentKnownTime + target.cooldown;
                        break;
                    }
                }
            }
        }
    }
}
