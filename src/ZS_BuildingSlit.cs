/// <summary>
/// Building type that adds nothing to ZS_BuildingBase.
/// </summary>
public class ZS_BuildingSlit : ZS_BuildingBase
{

}
