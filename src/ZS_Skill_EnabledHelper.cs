/*
 * A serialized flag that is true when any listed skill has a level above zero for a player. It
 * caches the answer per owner until force is passed. As a struct, the cache only persists when
 * called on the stored field, not on a copy.
 */
using UnityEngine;

[System.Serializable]
public struct ZS_Skill_EnabledHelper
{
    [SerializeField]
    ZS_SkillBase[] skills;
    bool set;
    bool setEnabled;
    ZS_SkillContainerInterface setContainer;
    PlayerIdentity owner;
    bool setDefault;

    public ZS_Skill_EnabledHelper( bool setDefault )
    {
        this.setDefault = setDefault;

        owner = PlayerIdentity.kInvalidPlayerIdentity;
        skills = null;
        set = false;
        setEnabled = false;
        setContainer = null;
    }

    public bool Value( PlayerIdentity owner, bool force = false )
    {
        // With no server manager, the default is returned and nothing is cached.
        if( SingletonBase< ZS_ServerManagment >.Instance == null ) return setDefault;

        if( set && force == false && setContainer != null && this.owner == owner) return setEnabled;

        var container = SingletonBase< ZS_ServerManagment >.Instance.GetSkillContainer( owner, true );

        bool value = setDefault;

        foreach( var skill in skills )
        {
            if( skill == null ) continue;

            // Each non-null skill overwrites value, so setDefault survives only when the list is
            // empty or all null.
            value = ( container.GetLevel( skill ) > 0 );

            if( value ) break;
        }
        
        set = true;

        setEnabled = value;

        setContainer = container;

        this.owner = owner;

        return setEnabled;
    }
}
