/*
 * Plays a grunt from the character's hit sound collection when the character loses health without
 * dying. A new grunt starts only after the previous clip's reported length has passed. While
 * enabled, it listens to the ZS_CharacterControl health-changed and body-changed callbacks. The
 * body-changed callback supplies the sound collection, so no grunt plays until a body has been
 * reported.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_CharacterControl))]
public class ZS_GruntHitSounds : ZS_MonoBehaviour , ZS_IOnChangeHealth, ZS_IOnPlayerBodyChanged, ZS_IDisableInterface
{
    [SerializeField]
    private ZS_AudioController audioController;

    /// <summary>
    /// Created in the constructor, so CharacterControl is usable from OnEnable onward.
    /// </summary>
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_CharacterControl> characterControl;

    private ZS_CharacterControl CharacterControl { get { return characterControl.GetComponent; } }

    private AudioCollection hitAudioCollection;

    /// <summary>
    /// Start time and reported length of the last grunt. Both begin at 0, so the first hit after
    /// start-up is not blocked by them.
    /// </summary>
    private float gruntPlayedAt;
    private float gruntLenght;

    public ZS_GruntHitSounds()
    {
        characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.HasToBeAttachedToGameObject, true, true);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    #region MonoBehaviour

    protected void OnEnable()
    {
        CharacterControl.Health.OnHealthChanged.Register(this);
        CharacterControl.OnPlayerBodyChanged.Register(this);
    }

    protected void OnDisable()
    {
        CharacterControl.Health.OnHealthChanged.Unregister(this);
        CharacterControl.OnPlayerBodyChanged.Unregister(this);
    }

    #endregion //MonoBehaviour

    #region ZS_GruntHitSounds

    /// <summary>
    /// Example: a grunt played at Time.time 10.0 with length 0.8 blocks new grunts until after
    /// 10.8.
    /// </summary>
    private bool IsPlayingGrunt()
    {
        return (gruntPlayedAt + gruntLenght) > Time.time;
    }

    private void UpdateHitGruntSound()
    {
        // Also requires an enabled, active audio controller and a collection from the last body
        // change. A skipped grunt is dropped, not queued.
        if (!IsPlayingGrunt() && audioController.enabled && audioController.gameObject.activeInHierarchy && (hitAudioCollection != null) )
        {
            float gruntLength = audioController.PlayOneShot(hitAudioCollection);
            gruntPlayedAt = Time.time;
            gruntLenght = gruntLength;
        }
    }
    #endregion //ZS_GruntHitSounds

    #region ZS_IOnChangeHealth
    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Only damage that lowers health on a survivor counts; the killing blow and
        // EDamageType.ChangeHealth changes stay silent.
        if (!isDead && (healthFrom > healthTo)
            && (damageType != EDamageType.ChangeHealth))
        {
            UpdateHitGruntSound();
        }
    }
    #endregion //ZS_IOnChangeHealth

    #region ZS_IOnPlayerBodyChanged
    void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        // A null collection is still stored, which silences grunts until a later body change
        // supplies one.
        hitAudioCollection = playerBody.HitSounds;

        if (hitAudioCollection == null)
        {
            Debug.LogError(string.Format("No hit sounds collection has been assigned on this character {0}", characterControl), this);
        }
    }
    #endregion //ZS_IOnPlayerBodyChanged

    #region ZS_IDisableInterface
    void ZS_IDisableInterface.OnDisable(bool shouldDisable)
    {
        enabled = !shouldDisable;
    }
    #endregion //ZS_IDisableInterface
}
