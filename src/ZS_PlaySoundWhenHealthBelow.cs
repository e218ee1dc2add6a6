/*
 * Plays a one-shot sound, with a set probability, the first time a character's health falls to or
 * below a threshold after this component is enabled. Awake subscribes to the sibling
 * ZS_CharacterControl's health-change event, and OnEnable resets the played flag so each enable
 * gets one chance.
 */
using UnityEngine;

public class ZS_PlaySoundWhenHealthBelow : ZS_MonoBehaviour,
    ZS_IOnChangeHealth {
	[SerializeField]
	private ZS_AudioController audioController;

	[SerializeField]
	private AudioCollection		audioCollection;

	[SerializeField]
	private float			healthBelowPerc;

    [SerializeField]
    private DatabaseValueFloatNew playChance;

    private bool         hasPlayed;

    protected
    void
    Awake() {
        var character = GetComponent<ZS_CharacterControl>();
        // Without a ZS_CharacterControl nothing is registered and the sound never plays.
        if (character != null) {
            character.Health.OnHealthChanged.Register(this);
        }
    }

    protected
    void
    OnEnable() {
        hasPlayed = false;
    }

    public
    void
    OnChangeHealth(ZS_ConnectedPlayerObject             player,
                   ZS_Health                            targetHealth,
                   bool                                 isDead,
                   ZS_Vector3                           direction,
                   float                                damage,
                   float                                healthFrom,
                   float                                healthTo,
                   EDamageType                          damageType,
                   GameObject                           ownerObject,
                   OnHealthChangeInfo info)
    {
        if (hasPlayed == false) {
            // Health changes that kill the target are ignored.
            if (isDead == false) {
                if (healthBelowPerc >= targetHealth.HealthPerc) {
                    // The flag is set before the chance roll, so a failed roll uses up the one
                    // chance. With playChance 0.3 and a roll of 0.5, no sound plays and later
                    // drops are ignored until the component is re-enabled.
                    hasPlayed = true;
                    if (RandWrapper.Random(0.0f, 1.0f) <= (float)playChance) {
                        audioController.PlayOneShot(audioCollection);
                    }
                }
            }
        }
    }
}
