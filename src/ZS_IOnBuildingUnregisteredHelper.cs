/*
 * Tells listeners that a building on a given floor was unregistered, using a pooled helper that is
 * filled, dispatched and released inside Call. Floor-filtered listeners such as
 * ZS_HideRenderersControllerBuildings receive this.
 */
using ZS;

public class ZS_IOnBuildingUnregisteredHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingUnregistered>
{
    ZS_BuildingBase building;
    int floor;

    public static void Call(ZS_BuildingBase building, int floor)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBuildingUnregisteredHelper>();
        instance.Update(building, floor);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_BuildingBase building, int floor)
    {
        this.building = building;
        this.floor = floor;
    }

    public override void Call(ZS_IOnBuildingUnregistered callback)
    {
        callback.OnBuildingUnregistered(building, floor);
    }
}
