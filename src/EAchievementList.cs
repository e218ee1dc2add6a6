/// <summary>
/// Lists achievements, with Unknown as the zero default before TestAchievement.
/// </summary>
public enum EAchievementList
{
	Unknown,
	TestAchievement
}
