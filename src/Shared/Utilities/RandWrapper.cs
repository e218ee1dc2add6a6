using System.Collections.Generic;

/// <summary>
/// Random numbers and picks for the game, all drawn from the engine's generator.
/// </summary>
public static partial class RandWrapper
{
	/// <summary>
	/// A float from min to max, both included.
	/// </summary>
	public static float Random(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// An int from min up to but not including max.
	/// </summary>
	public static int RandomExclusive(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// An int from min to max, both included.
	/// </summary>
	public static int RandomInclusive(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// One entry of a non-empty array or list.
	/// </summary>
	public static T Random<T>(this IList<T> list)
	{
		return list[list.RandomIndex()];
	}

	/// <summary>
	/// A random index into a non-empty array or list.
	/// </summary>
	public static int RandomIndex<T>(this IList<T> list)
	{
		return RandomExclusive(0, list.Count);
	}

	public static T RandomEnum<T>() where T : struct
	{
		return Random(EnumHelper<T>.GetValues());
	}
}
