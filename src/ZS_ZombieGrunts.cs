using UnityEngine;
using UnityEngine.Assertions;

using DebugUtilities;

/// <summary>
/// Plays random grunts at random intervals while the character lives; the chain stops once death is
/// reported.
/// </summary>
public class ZS_ZombieGrunts : ZS_MonoBehaviour, ZS_IOnCharacterDied, ZS_IDisableInterface
{
    [SerializeField, ReadOnly]
    private CachedComponent<ZS_CharacterControl> characterControl = new CachedComponent<ZS_CharacterControl>(false);
    
    private ZS_CharacterControl CharacterControl => characterControl.GetComponent;

    [SerializeField]
    private float delayBetweenGruntsMin = 1.0f;
    [SerializeField]
    private float delayBetweenGruntsMax = 10.0f;
    [SerializeField]
    private AudioCollection gruntNoises;
    [SerializeField]
    private ZS_AudioController gruntAudioController;

    private bool characterIsDead;

    protected void Awake()
    {
        // Starts the grunt chain: each grunt schedules the next when its clip ends, after a random
        // 1 to 10 second delay by default.
        FinishedGrunt();

        // if no amplify audio controller exists, fetch it.
        if(gruntAudioController == null)
            GetComponent(out gruntAudioController);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        // Pooled characters are re-enabled after dying, so the dead flag has to be reset here.
        characterIsDead = false;

        // Restart the grunt chain, replacing any chain already pending.
        CancelInvoke();
        FinishedGrunt();

        // character control may be null if it's a ghost character.
        var characterControl = CharacterControl;
        if(characterControl != null)
        {
            characterControl.callback_OnCharacterDied.Register(this);
        }
    }

    protected void OnDisable()
    {
        // character control may be null if it's a ghost character.
        var characterControl = CharacterControl;
        if(characterControl != null)
        {
            characterControl.callback_OnCharacterDied.Unregister(this);
        }

        // Cancels any pending grunt, which also ends the chain; OnEnable starts it again.
        CancelInvoke();
    }

    void PlayGrunt()
    {
        if(characterIsDead)
        {
            // Don't really need this check as the character died check will be called
            return;
        }

        // The returned clip length decides when the next delay starts, so grunts never overlap.
        float length = gruntAudioController.PlayOneShot(gruntNoises, -1.0f);

        Invoke(nameof(FinishedGrunt), length);
    }

    void FinishedGrunt()
    {
        // Checking here as well as in PlayGrunt stops the chain from rescheduling after death.
        if(characterIsDead)
            return; // no grunts for you rolling on the floor

        Invoke(nameof(PlayGrunt), RandWrapper.Random(delayBetweenGruntsMin, delayBetweenGruntsMax));
    }

    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        characterIsDead = true;
    }

    void ZS_IDisableInterface.OnDisable( bool shouldDisable )
    {
        // if we are not disabling,, then we should be enabling.
        this.enabled = !shouldDisable;
    }
}
