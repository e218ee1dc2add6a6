using UnityEngine;

/// <summary>
/// The frame time calls the game makes, in one place.
/// </summary>
public static class TimeWrapper
{
	/// <summary>
	/// Seconds since the last frame, scaled by the time scale.
	/// </summary>
	public static float DeltaTime()
	{
		return Time.deltaTime;
	}
}
