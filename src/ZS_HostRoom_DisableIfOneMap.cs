/// <summary>
/// Adds to the host check the rule that more than one level must exist.
/// </summary>
public class ZS_HostRoom_DisableIfOneMap : ZS_HostRoom_DisabelIfNotHost
{
    protected override bool ShouldEnable()
    {
        return ZS_GlobalList.GetAllLevels().Length > 1 && base.ShouldEnable();
    }
}
