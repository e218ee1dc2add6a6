/*
 * Interacting runs the base interaction and then toggles the ZS_BuildingGate on the same
 * GameObject, which is required by the attribute and cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_BuildingGate))]
public class ZS_BuildingGateInteraction : ZS_Interactable
{
    private ZS_BuildingGate gate;

    protected void Awake()
    {
        this.gate = GetComponent<ZS_BuildingGate>();
    }

    override public void Interact(ZS_PlayerControl player)
    {
        base.Interact(player);
        gate.Toggle();
    }
}
