/*
 * Combines several Increase skills into one modifier for an owner. It starts from baseValue, then
 * adds or subtracts each skill's table entry for the owner's level, and caches the result per
 * owner. The base is returned when there is no server manager or the owner is invalid.
 */
using System;
using UnityEngine;

[Serializable]
public struct ZS_Skill_IncreaseHelper
{
    [SerializeField] private ZS_Skill_Increase[] skills;
    bool set;
    float setIncrease;
    ZS_SkillContainerInterface setContainer;
    PlayerIdentity owner;
    float baseValue;
    bool isIncreasing;
    bool isInitialised;

    public ZS_Skill_IncreaseHelper(bool isIncreasing, float baseValue = 1.0f)
    {
        isInitialised = true;
        owner = PlayerIdentity.kInvalidPlayerIdentity;
        skills = null;
        set = false;
        setIncrease = baseValue;
        setContainer = null;
        this.baseValue = baseValue;
        this.isIncreasing = isIncreasing;
    }

    public float Value(PlayerIdentity owner)
    {
        // This early return does not touch the cache.
        if (ZS_ServerManagment.Instance == null || owner.IsInvalid)
            return baseValue;

        // On a cache hit for the same owner the container is not queried again, so later level
        // changes are not seen.
        if (set && setContainer != null && this.owner == owner)
        {
            return setIncrease;
        }

        var cloud = ZS_ServerManagment.Instance.GetSkillContainer(owner);

        if (isInitialised == false)
        {
            DebugWrapper.LogException("Not initialised, call the proper constructor", DebugWrapper.ErrorSeverity.Minor);
        }

        float increase = baseValue;
        if (owner.IsValid)
        {
            foreach (var key in skills)
            {
                if (key == null)
                    continue;
                int level = cloud.GetLevel(key);
                // Level 0 adds nothing and level L reads table index L - 1. For example, base 1,
                // decreasing, one skill at level 2 with table [0.05, 0.1] gives 1 - 0.1 = 0.9.
                if (level > 0)
                {
                    float val = key.PercentIncreases(level - 1);

                    if (isIncreasing)
                        increase += val;
                    else
                        increase -= val;
                }
            }
        }

        set = true;
        setIncrease = increase;
        setContainer = cloud;
        this.owner = owner;

        return increase;
    }
}
