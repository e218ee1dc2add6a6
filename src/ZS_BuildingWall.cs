/*
 * Every frame, shows or hides the wall's four side pieces depending on whether a building occupies
 * the neighbouring grid cell one unit away along x or z.
 */
using UnityEngine;

public class ZS_BuildingWall : ZS_BuildingBase
{
    [SerializeField]
    private GameObject down;
    [SerializeField]
    private GameObject left;
    [SerializeField]
    private GameObject top;
    [SerializeField]
    private GameObject right;

    protected override void OnInstantiate()
    {
        base.OnInstantiate();
    }

    protected void LateUpdate()
    {
        Debug.LogWarning("This shouldn't be really used");

        Vector3 worldPos = this.transform.position;

        // Height is ignored. For a wall at (4, 0, 7), down checks (4, 6), left (3, 7), top (4, 8)
        // and right (5, 7).
        down.SetActive(ZS_BuildingManager.DoesBuildingExist(new ZS_BuildingCoordinate(worldPos.x, worldPos.z - 1)));
        left.SetActive(ZS_BuildingManager.DoesBuildingExist(new ZS_BuildingCoordinate(worldPos.x - 1, worldPos.z)));
        top.SetActive(ZS_BuildingManager.DoesBuildingExist(new ZS_BuildingCoordinate(worldPos.x, worldPos.z + 1)));
        right.SetActive(ZS_BuildingManager.DoesBuildingExist(new ZS_BuildingCoordinate(worldPos.x + 1, worldPos.z)));
    }
}
