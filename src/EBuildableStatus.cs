/// <summary>
/// Three build check outcomes; CantBuild is zero, so an unset value reads CantBuild.
/// </summary>
public enum EBuildableStatus
{
	CantBuild,
	CanBuild,
	CanUpgradeIntoCorner
}
