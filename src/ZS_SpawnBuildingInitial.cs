/*
 * Places a configured building at this object's position, rotation and floor once the delayed
 * start runs, and only on the matchmaking host. AutoApply is an editor menu action that fills the
 * building from the enclosing building object and reparents and renames this object.
 */
using UnityEngine;

public class ZS_SpawnBuildingInitial : ZS_MonoBehaviour
{
    [SerializeField]
    private ZS_Placement building = null;
    [SerializeField]
    private int floorIndex = 0;

    protected override void OnValidate()
    {
        base.OnValidate();
    }
    protected void OnEnable()
    {
        DelayedStartManager.Register(DelayedStartCallback, order: 0);
    }
    protected void OnDisable()
    {
        DelayedStartManager.Unregister(DelayedStartCallback);
    }
    private EDelayedStartStatus DelayedStartCallback(int arg)
    {
        // Clients return DontRunAgain, so only the host places the building.
        if (!PlatformIntegrationBase.Matchmaking.AreWeHost)
            return EDelayedStartStatus.DontRunAgain;

        var transform = base.transform;
        ZS_BuildingManager.Instance.UserBuildBuilding(null, building, transform.position, transform.eulerAngles, floorIndex, 0);
        return EDelayedStartStatus.Success;
    }

    [ContextMenu("AutoApply")]
    public void AutoApply()
    {
        var buildingBase = GetComponentInParent<ZS_BuildingBase>();
        if (buildingBase != null)
        {
            // The placement prefab is taken from the nearest ZS_BuildingBase in the parent chain.
            // This object is then moved up to that building's parent, so it sits beside the
            // building rather than under it.
            building = buildingBase.PlacementPrefab;

            var lastParent = buildingBase.transform.parent;
            if (lastParent != null)
                transform.SetParent(lastParent);
        }
        else
            Debug.LogWarning("There is no parent building object", this);

        // Runs even when no parent building was found, so a building assigned earlier still
        // renames the object.
        if (building != null)
            gameObject.name = "PlacementObject_" + building.name;
    }
}
