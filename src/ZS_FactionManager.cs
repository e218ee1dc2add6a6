/*
 * Decides faction relations through two static lookups. Attitude is a fixed table giving one
 * faction's stance toward another, and GetEnemy names the single enemy of each faction. Both read
 * no instance state and throw NotImplementedException for values they do not list. The class also
 * holds a serialized nested array indexed by ZS_EFaction at both levels; its inner cells carry an
 * attitude and a read-only string.
 */
using UnityEngine;
using System;
public class ZS_FactionManager : Singleton<ZS_FactionManager>
{


    [Serializable]
    private class ZS_IndexedEnumArrayElement_FactionInner : ZS_IndexedEnumArrayElement<ZS_EFaction>
    {
        public ZS_EFactionAttitude attitude;
        [ReadOnly]
        public string attitudeStr;
    }

    [Serializable]
    class ZS_IndexedEnumArray_FactionInner : ZS_IndexedEnumArray<ZS_EFaction, ZS_IndexedEnumArrayElement_FactionInner> { }

    /// <summary>
    /// Outer element that wraps an inner array and exposes its Length and int indexer, so
    /// factionAttidude[a][(int)b] reads the cell for the pair a, b.
    /// </summary>
    [Serializable]
    private class ZS_IndexedEnumArrayElement_FactionOther :  ZS_IndexedEnumArrayElement<ZS_EFaction>
    {
        internal override bool Validate()
        {
            // Short-circuits: when the element's own check returns true, the inner array is not
            // validated.
            return base.Validate()
                || other.Validate()
                ;
        }

        public int Length
        {
            get
            {
                return other.Length;
            }
        }

        public ZS_IndexedEnumArrayElement_FactionInner this[int key]
        {
            get
            {
                return other[key];
            }
        }


        public ZS_IndexedEnumArray_FactionInner other = new ZS_IndexedEnumArray_FactionInner();
    }

    [Serializable]
    class ZS_IndexedEnumArray_Faction : ZS_IndexedEnumArray<ZS_EFaction, ZS_IndexedEnumArrayElement_FactionOther> { }

    [SerializeField]
    private ZS_IndexedEnumArray_Faction factionAttidude;

    /// <summary>
    /// lhs is the faction doing the viewing and rhs the faction viewed. Zombies are Friendly to
    /// Zombie and Nature and Hostile to Human. Humans are Hostile to Zombie, Friendly to Human and
    /// Neutral to Nature. Nature is Hostile to Zombie and Neutral to the rest, itself included. An
    /// unlisted rhs throws with lhs's name in the message.
    /// </summary>
    public static ZS_EFactionAttitude Attitude(ZS_EFaction lhs, ZS_EFaction rhs)
    {
        switch (lhs)
        {
            case ZS_EFaction.Zombie:
                switch (rhs)
                {
                    case ZS_EFaction.Zombie:
                        return ZS_EFactionAttitude.Friendly;
                    case ZS_EFaction.Human:
                        return ZS_EFactionAttitude.Hostile;
                    case ZS_EFaction.Nature:
                        return ZS_EFactionAttitude.Friendly;
                    default:
                        throw new NotImplementedException(lhs.ToString());
                }
            case ZS_EFaction.Human:
                switch (rhs)
                {
                    case ZS_EFaction.Zombie:
                        return ZS_EFactionAttitude.Hostile;
                    case ZS_EFaction.Human:
                        return ZS_EFactionAttitude.Friendly;
                    case ZS_EFaction.Nature:
                        return ZS_EFactionAttitude.Neutral;
                    default:
                        throw new NotImplementedException(lhs.ToString());
                }
            case ZS_EFaction.Nature:
                switch (rhs)
                {
                    case ZS_EFaction.Zombie:
                        return ZS_EFactionAttitude.Hostile;
                    case ZS_EFaction.Human:
                        return ZS_EFactionAttitude.Neutral;
                    case ZS_EFaction.Nature:
                        return ZS_EFactionAttitude.Neutral;
                    default:
                        throw new NotImplementedException(lhs.ToString());
                }
            default:
                throw new NotImplementedException(lhs.ToString());
        }
    }

    /// <summary>
    /// Humans and Nature share Zombie as their enemy, and a Zombie's enemy is Human, so
    /// GetEnemy(GetEnemy(Nature)) yields Human, not Nature.
    /// </summary>
    public static ZS_EFaction GetEnemy(ZS_EFaction faction)
    {
        switch (faction)
        {
            case ZS_EFaction.Zombie:
                return ZS_EFaction.Human;
            case ZS_EFaction.Human:
            case ZS_EFaction.Nature:
                return ZS_EFaction.Zombie;
            default:
                throw new NotImplementedException(faction.ToString());
        }
    }

}
