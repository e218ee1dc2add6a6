/*
 * Resolves the owner's faction from this object or its parents in Awake. It then answers target
 * queries through the character manager, always asking for that faction's enemy faction.
 */
using UnityEngine;

public class ZS_AIBehaviour_Helper_GetTarget : ZS_MonoBehaviour
{
	[SerializeField]
	private ZS_Faction faction;
    public ZS_EFaction Faction { get => faction.Faction; }

    protected void Awake()
    {
        // Replaces any value set in the inspector with the parent lookup.
        faction = this.GetComponentInParent<ZS_Faction>();
    }

    public bool TargetExists()
    {
        return ZS_CharacterManager.GetCharacters(faction.GetEnemyFaction()).Length > 0;
    }

    public ZS_CharacterControl GetClosestTarget()
    {
        // Closeness is measured from this helper's own transform.
        return ZS_CharacterManager.GetClosestCharacter(faction.GetEnemyFaction(), transform.position);
    }

    public ZS_CharacterControl[] GetTargets()
    {
        return ZS_CharacterManager.GetCharacters(faction.GetEnemyFaction());
    }
}
