/// <summary>
/// Behaves exactly like the small free-fall ride; the type adds nothing of its own.
/// </summary>
public class ZS_CarnivalHelperFreeFallBig : ZS_CarnivalHelperFreeFallSmall
{
}
