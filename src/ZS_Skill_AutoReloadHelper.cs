/*
 * Works out an owner's auto reload value from the owner's skill container and caches it per owner.
 * Only the bool constructor sets isInitialised; a default struct logs on use. The cache lives in
 * this struct, so it only persists when callers call Value on a stored field rather than on a
 * copy.
 */
using System;
using UnityEngine;

[Serializable]
public struct ZS_Skill_AutoReloadHelper
{
    [SerializeField] private ZS_Skill_AutoReload[] skills;
    bool set;
    float setValue;
    ZS_SkillContainerInterface setContainer;
    PlayerIdentity owner;
    bool isInitialised;

    public ZS_Skill_AutoReloadHelper(bool a)
    {
        isInitialised = true;
        owner = PlayerIdentity.kInvalidPlayerIdentity;
        setValue = 0;
        skills = null;
        set = false;
        setContainer = null;
    }

    public float Value(PlayerIdentity owner)
    {
        // On a cache hit the container is not queried again, so for the same owner later level
        // changes are not picked up.
        if (set && setContainer != null && this.owner == owner)
        {
            return setValue;
        }

        var cloud = ZS_ServerManagment.Instance.GetSkillContainer(owner);

        if (isInitialised == false)
        {
            DebugWrapper.LogException("Not initialised, call the proper constructor");
        }

        float result = 0;

        // The first skill in array order with level 1 or more decides the result and the rest are
        // ignored; with none, the result is 0.
        foreach (var key in skills)
        {
            if (key == null)
                continue;
            int level = cloud.GetLevel(key);
            if (level >= 1)
            {
                result = key.BaseValue + key.Increase * (level - 1);
                break;
            }
        }

        set = true;
        setValue = result;
        setContainer = cloud;
        this.owner = owner;

        return result;
    }
}
