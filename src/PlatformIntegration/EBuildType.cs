/// <summary>
/// The kind of build, which keeps developer saves and leaderboards apart from the released game's.
/// maxVR is the last build type.
/// </summary>
public enum EBuildType
{
	Developer,
	Release,

	maxVR = Release,
}
