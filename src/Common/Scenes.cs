/// <summary>
/// Scene names as the scenes are loaded by name.
/// </summary>
public static class Scenes
{
	public const string Level_mall = "Level_mall";
}
