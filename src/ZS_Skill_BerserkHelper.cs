/*
 * Resolves berserk's Values for an owner from the owner's skill container. The skill is enabled
 * when its level is above 0: health, timeout and cooldown are copied from the skill and damage is
 * scaled by level. Otherwise all values are zero. InternalUpdate fills setValue and Value returns
 * it. When ZS_ServerManagment.Instance is null, whatever setValue last held is returned, which
 * starts as disabled with zeros.
 */
using System;
using UnityEngine;

using Values = ZS_Skill_BerserkHelper.Values;

[Serializable]
public struct ZS_Skill_BerserkHelper
{
    [SerializeField] private ZS_Skill_Berserk skill;
    public ZS_Skill_Berserk Skill => skill;

    bool set;
    ZS_SkillContainerInterface setContainer;
    PlayerIdentity owner;
    Values setValue;
    bool isInitialised;

    public ZS_Skill_BerserkHelper(bool a)
    {
        isInitialised = true;
        owner = PlayerIdentity.kInvalidPlayerIdentity;
        skill = null;
        set = false;
        setContainer = null;
        setValue = default;
    }

    void InternalUpdate(PlayerIdentity owner)
    {
        if (ZS_ServerManagment.Instance == null)
            return;
        if (set && setContainer != null && this.owner == owner)
        {
            return;
        }

        var cloud = ZS_ServerManagment.Instance.GetSkillContainer(owner);

        if (isInitialised == false)
        {
            DebugWrapper.LogException("Not initialised, call the proper constructor");
        }

        int level = cloud.GetLevel(skill);
        setValue.enabled = (level > 0);
        if (setValue.enabled)
        {
            setValue.health = skill.HealthLimit;
            setValue.damage = skill.DamageBase;
            setValue.timeout = skill.Timeout;
            setValue.cooldown = skill.Cooldown;

            if (level > 1)
                setValue.damage += skill.DamageIncrease * (level - 1);
        }
        else
        {
            setValue.health = 0;
            setValue.damage = 0;
            setValue.timeout = 0;
            setValue.cooldown = 0;
        }

        this.owner = owner;
    }

    public Values Value(PlayerIdentity owner)
    {
        InternalUpdate(owner);
        return setValue;
    }

    /// <summary>
    /// A snapshot of berserk stats for one owner; when enabled is false every number is 0.
    /// </summary>
    [Serializable]
    public struct Values
    {
        public bool enabled;
        public float health;
        public float damage;
        public float timeout;
        public float cooldown;
    }
}
