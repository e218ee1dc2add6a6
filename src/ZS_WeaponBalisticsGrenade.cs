/// <summary>
/// Adds nothing to ZS_WeaponBalisticsGrenadeLauncher and inherits all of its behaviour.
/// </summary>
public class ZS_WeaponBalisticsGrenade : ZS_WeaponBalisticsGrenadeLauncher
{

}
