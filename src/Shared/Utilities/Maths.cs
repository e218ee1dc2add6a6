using UnityEngine;

/// <summary>
/// Small maths helpers.
/// </summary>
public static class Maths
{
	public static float Abs(float value)
	{
		return value < 0f ? -value : value;
	}

	/// <summary>
	/// -1, 0 or 1.
	/// </summary>
	public static float Sign(float value)
	{
		return value > 0f ? 1f : (value < 0f ? -1f : 0f);
	}

	/// <summary>
	/// True when a and b are no further apart than distance; compares squared lengths.
	/// </summary>
	public static bool IsWithinDistance(float distance, Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude <= distance * distance;
	}
}
