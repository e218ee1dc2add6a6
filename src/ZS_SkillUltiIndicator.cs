/*
 * A HUD element that shows the active player's ultimate skill, either berserk or invincibility, as
 * two stacked images; the active image's fill tracks the skill's timing. OnEnable chooses the
 * skill (berserk first, then invincibility, otherwise none, which hides both images) and registers
 * for recharge callbacks; OnDisable unregisters them. LateUpdate sets the fill every frame from
 * the chosen skill's cooldown. A scale pulse coroutine plays when the skill is ready at enable
 * time, or when a recharge callback arrives for this player.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static GlobalCallbackSystem;

public class ZS_SkillUltiIndicator : ZS_UIElementBase, ZS_IOnBerserkModeRecharged, GlobalCallbackInterface, LocalCallbackInterface, CallbackInterface, ZS_IOnInvincibilityModeRecharged
{
    [SerializeField] private Image imageInactive;
    [SerializeField] private Image imageActive;
    private static readonly Vector3 kStartSize = Vector3.one;
    /// <summary>
    /// The pulse grows from normal scale to double over 0.25 s, then shrinks back over 0.5 s.
    /// </summary>
    private static readonly Vector3 kEndSize = kStartSize * 2f;
    /// <summary>
    /// Chosen only in OnEnable; LateUpdate and the callbacks read it but never change it.
    /// </summary>
    private ESkillUsed skillUsed;

    /// <summary>
    /// The start and end times of the current pulse phase, reused by both loops of the coroutine.
    /// </summary>
    private float startTimeEnumerator, endTimeEnumerator;

    private enum ESkillUsed
    {
        Berserk,
        Invincibility,
        None,
    }

    protected void OnEnable()
    {
        CallbackSystemHelper<ZS_IOnBerserkModeRecharged>.Register(this);
        CallbackSystemHelper<ZS_IOnInvincibilityModeRecharged>.Register(this);

        var player = ActivePlayer;
        if (player)
        {
            var pID = player.CharacterControl.Owner;
            {
                var berserk = player.BerserkSkillValues(pID);
                // Berserk is checked first, so when both skills are enabled only berserk is shown.
                if (berserk.enabled)
                {
                    skillUsed = ESkillUsed.Berserk;
                    imageInactive.sprite = player.BerserkSkill.SpriteLocked;
                    imageActive.sprite = player.BerserkSkill.SpriteUnlocked;

                    // A skill that is already ready pulses as soon as the element is enabled.
                    if (player.BerserkModeWaitingCooldown == false)
                        PlayActivateAnimation();
                    return;
                }

                var invulnerability = player.InvulnerabilitySkillValues(pID);
                if (invulnerability.enabled)
                {
                    skillUsed = ESkillUsed.Invincibility;
                    imageInactive.sprite = player.InvulnerabilitySkill.SpriteLocked;
                    imageActive.sprite = player.InvulnerabilitySkill.SpriteUnlocked;

                    if (player.InvulnerableWaitingCooldown == false)
                        PlayActivateAnimation();
                    return;
                }
            }
        }

        // Reached when there is no active player or when neither skill is enabled.
        skillUsed = ESkillUsed.None;
        imageInactive.gameObject.SetActive(false);
        imageActive.gameObject.SetActive(false);
    }

    protected void OnDisable()
    {
        CallbackSystemHelper<ZS_IOnBerserkModeRecharged>.Unregister(this);
        CallbackSystemHelper<ZS_IOnInvincibilityModeRecharged>.Unregister(this);
        StopAllCoroutines();
    }

    protected void LateUpdate()
    {
        if (skillUsed == ESkillUsed.None)
        {
            imageInactive.gameObject.SetActive(false);
            imageActive.gameObject.SetActive(false);
            return;
        }
        else
        {
            imageInactive.gameObject.SetActive(true);
            imageActive.gameObject.SetActive(true);
        }

        ZS_PlayerControl.SkillCooldown cooldown;
        switch (skillUsed)
        {
            case ESkillUsed.Berserk:
                cooldown = ActivePlayer.BerserkCooldown;
                break;
            case ESkillUsed.Invincibility:
                cooldown = ActivePlayer.InvulnerableCooldown;
                break;
            case ESkillUsed.None:
            default:
                throw new Exception();
        }

        float fillAmount;
        // Idle and not cooling down shows a full image. isEnabled is tested before isCooldown, so
        // when both are set the skill counts as active. While active, the fill runs from timeStart
        // to timeEnd as one minus the percentage; while cooling down, it runs from timeEnd to
        // timeCooldown as the plain percentage.
        if (cooldown.isEnabled == false && cooldown.isCooldown == false)
        {
            fillAmount = 1f;
        }
        else if (cooldown.isEnabled)
        {
            fillAmount = 1f - UnityUtilities.CalculatePercentage(Time.time, cooldown.timeStart, cooldown.timeEnd);
        }
        else if (cooldown.isCooldown)
        {
            fillAmount = UnityUtilities.CalculatePercentage(Time.time, cooldown.timeEnd, cooldown.timeCooldown);
        }
        else
        {
            throw new Exception();
        }
        imageActive.fillAmount = fillAmount;
    }

    private void PlayActivateAnimation()
    {
        // Stopping first keeps two pulses from writing localScale at the same time.
        StopAllCoroutines();
        StartCoroutine(PlayActivateAnimationEnumerator());
    }

    private IEnumerator PlayActivateAnimationEnumerator()
    {
        startTimeEnumerator = Time.time;
        endTimeEnumerator = startTimeEnumerator + .25f;

        transform.localScale = Vector3.one;
        while (Time.time < endTimeEnumerator)
        {
            float percentage = UnityUtilities.CalculatePercentage(Time.time, startTimeEnumerator, endTimeEnumerator);
            transform.localScale = Vector3.Lerp(kStartSize, kEndSize, percentage);
            yield return null;
        }
        // The loop exits on the first frame past the end time, so the scale is snapped to the
        // exact target.
        transform.localScale = kEndSize;

        startTimeEnumerator = endTimeEnumerator;
        endTimeEnumerator = startTimeEnumerator + .5f;
        while (Time.time < endTimeEnumerator)
        {
            float percentage = UnityUtilities.CalculatePercentage(Time.time, startTimeEnumerator, endTimeEnumerator);
            transform.localScale = Vector3.Lerp(kEndSize, kStartSize, percentage);
            yield return null;
        }
        transform.localScale = kStartSize;
    }

    void ZS_IOnBerserkModeRecharged.OnBerserkModeRecharged(ZS_PlayerControl player)
    {
        // The recharge callbacks are global, so recharges for other players are ignored.
        if (ActivePlayer != player)
            return;

        PlayActivateAnimation();
    }

    void ZS_IOnInvincibilityModeRecharged.OnInvincibilityModeRecharged(ZS_PlayerControl player)
    {
        if (ActivePlayer != player)
            return;

        PlayActivateAnimation();
    }
}
