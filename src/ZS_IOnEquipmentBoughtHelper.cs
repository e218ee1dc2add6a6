/*
 * Tells listeners which buyable equipment was bought. Call takes a pooled helper, stores the
 * equipment, dispatches it and then releases it.
 */
using ZS;

public class ZS_IOnEquipmentBoughtHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEquipmentBought>
{
    ZS_BuyableEquipment equipment;
        
    public static void Call(ZS_BuyableEquipment equipment)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnEquipmentBoughtHelper>();
        instance.Update(equipment);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_BuyableEquipment equipment)
    {
        this.equipment = equipment;
    }

    public override void Call(ZS_IOnEquipmentBought callback)
    {
        callback.OnEquipmentBought(equipment);
    }
}
