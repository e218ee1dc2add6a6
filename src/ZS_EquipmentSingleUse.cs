/// <summary>
/// An empty ZS_Equipment subclass that one-shot items such as healing derive from.
/// </summary>
public class ZS_EquipmentSingleUse : ZS_Equipment
{
}
