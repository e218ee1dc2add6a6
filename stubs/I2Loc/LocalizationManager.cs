// Stand-in for the localisation package's I2.Loc namespace: the game only imports it, so it holds the package's LocalizationManager, empty.
namespace I2.Loc
{
	public static class LocalizationManager
	{
	}
}
