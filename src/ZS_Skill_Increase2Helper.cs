/*
 * Computes two combined modifiers for an owner from several Increase2 skills. Each modifier starts
 * at its base value, then adds or subtracts, according to its own isIncreasing flag,
 * PercentIncrease or PercentIncrease2 times the owner's level in each listed skill. Initialise
 * does the work and caches it per owner; Value1 and Value2 call Initialise and then return a
 * stored value.
 */
using UnityEngine;

[System.Serializable]
public struct ZS_Skill_Increase2Helper
{
    [SerializeField] private ZS_Skill_Increase2[] skills;
    bool set;
    ZS_SkillContainerInterface setContainer;
    PlayerIdentity owner;

    public ZS_Skill_Increase2Helper(bool isIncreasing1, float baseValue1, bool isIncreasing2, float baseValue2)
    {
        isInitialised = true;
        owner = PlayerIdentity.kInvalidPlayerIdentity;
        // Each stored value starts equal to its base, so the bases are returned before the first
        // successful Initialise.
        this.baseValue1 = setIncrease1 = baseValue1;
        this.isIncreasing1 = isIncreasing1;

        skills = null;
        set = false;
        setContainer = null;
        this.baseValue2 = setIncrease2 = baseValue2;
        this.isIncreasing2 = isIncreasing2;
    }

    float setIncrease1;
    float baseValue1;
    bool isIncreasing1;

    float setIncrease2;
    float baseValue2;
    bool isIncreasing2;

    bool isInitialised;

    public void Initialise(PlayerIdentity owner)
    {
        // Without a server manager nothing is recomputed and the previous or base values stay.
        if (ZS_ServerManagment.Instance == null)
            return;
        if (set && setContainer != null && this.owner == owner)
        {
            return;
        }

        var cloud = ZS_ServerManagment.Instance.GetSkillContainer(owner);

        if (isInitialised == false)
        {
            DebugWrapper.LogException("Not initialised, call the proper constructor", DebugWrapper.ErrorSeverity.Minor);
        }

        setIncrease1 = baseValue1;
        // For an invalid owner both modifiers fall back to their bases without reading any levels.
        if (owner.IsValid)
        {
            foreach (var key in skills)
            {
                if (key == null)
                    continue;
                int level = cloud.GetLevel(key);
                // For example, base 1, increasing, with skills of 0.1 at level 2 and 0.05 at level
                // 1 gives 1 + 0.2 + 0.05 = 1.25; the decreasing setting gives 0.75.
                if (isIncreasing1)
                    setIncrease1 += key.PercentIncrease * level;
                else
                    setIncrease1 -= key.PercentIncrease * level;
            }
        }

        setIncrease2 = baseValue2;
        if (owner.IsValid)
        {
            foreach (var key in skills)
            {
                if (key == null)
                    continue;
                int level = cloud.GetLevel(key);
                if (isIncreasing2)
                    setIncrease2 += key.PercentIncrease2 * level;
                else
                    setIncrease2 -= key.PercentIncrease2 * level;
            }
        }

        set = true;
        setContainer = cloud;
        this.owner = owner;
    }

    public float Value1(PlayerIdentity owner)
    {
        Initialise(owner);
        return setIncrease1;
    }

    public float Value2(PlayerIdentity owner)
    {
        Initialise(owner);
        return setIncrease2;
    }
}
