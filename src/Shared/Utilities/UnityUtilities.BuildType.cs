public partial class UnityUtilities
{
	/// <summary>
	/// Development builds define BUILD_DEVELOPMENT; every other build is a release.
	/// </summary>
	public static EBuildType BuildType()
	{
#if BUILD_DEVELOPMENT
		return EBuildType.Developer;
#else
		return EBuildType.Release;
#endif
	}
}
