/*
 * Tags an object with a faction and asks ZS_FactionManager for this faction's attitude toward
 * another faction, or for its enemy faction.
 */
using UnityEngine;

public class ZS_Faction : ZS_MonoBehaviour
{

    #region ZS_Faction

    [SerializeField]
    private ZS_EFaction faction;

    public ZS_EFaction Faction
    {
        get
        {
            return faction;
        }
        set
        {
            faction = value;
        }
    }

    /// <summary>
    /// Attitude is directional: a Nature object sees a Zombie as Hostile, while a Zombie sees
    /// Nature as Friendly.
    /// </summary>
    public ZS_EFactionAttitude GetAttitude(ZS_Faction other)
    {
        return GetAttitude(other.faction);
    }

    public ZS_EFactionAttitude GetAttitude(ZS_EFaction other)
    {
        return ZS_FactionManager.Attitude(faction, other);
    }
    #endregion //ZS_Faction

    internal ZS_EFaction GetEnemyFaction()
    {
        return ZS_FactionManager.GetEnemy(faction);
    }
}
