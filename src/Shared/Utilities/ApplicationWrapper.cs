using UnityEngine;

/// <summary>
/// The application calls the game makes, in one place.
/// </summary>
public static class ApplicationWrapper
{
	public static void Quit()
	{
		Application.Quit();
	}
}
