using UnityEngine;

/// <summary>
/// Shared helpers: percentages between two values, build type, object names and light checks.
/// Not static, so a game can extend it with its own helpers.
/// </summary>
public partial class UnityUtilities
{
	/// <summary>
	/// How a value is worked out from a percentage between two ends.
	/// </summary>
	public enum EApplyAlgorithm
	{
		Linear,
	}

	/// <summary>
	/// Where value sits from min (0) to max (1), e.g. 15 between 10 and 20 gives 0.5. Unclamped
	/// results run past 0 and 1; equal ends give 0 below them and 1 from them on.
	/// </summary>
	public static float CalculatePercentage(float value, float min, float max, bool clamp = false)
	{
		if (max == min)
		{
			return value < min ? 0f : 1f;
		}
		float percentage = (value - min) / (max - min);
		return clamp ? Mathf.Clamp01(percentage) : percentage;
	}

	/// <summary>
	/// The value at percentage between min and max, unclamped, e.g. 0.25 from 0 to 8 gives 2.
	/// </summary>
	public static float ApplyPercentage(float percentage, float min, float max)
	{
		return min + (max - min) * percentage;
	}

	/// <summary>
	/// The object's hierarchy path, e.g. "Level/Zombies/Grunt (ZS_ZombieController)".
	/// </summary>
	public static string GetFullName<T>(T obj) where T : Object
	{
		return DebugUtilities.ObjectNames.GetFullName(obj);
	}

	/// <summary>
	/// A cheap assertion: a failed condition is logged, and the caller carries on.
	/// </summary>
	public static void LightAssert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogAssertion("Assertion failed: " + message);
		}
	}

	public static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		return component != null ? component : gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Logs an error naming the field when obj is not assigned; true when it is.
	/// </summary>
	public static bool ObjectAssigned(Object obj, string fieldName, Object context)
	{
		if (obj == null)
		{
			Debug.LogError(fieldName + " is not assigned on " + GetFullName(context), context);
			return false;
		}
		return true;
	}
}

/// <summary>
/// The helpers read as members of the value they work on, e.g. time.CalculatePercentage(start, end).
/// </summary>
public static class UnityUtilitiesExtensions
{
	public static string GetFullName<T>(this T obj) where T : Object
	{
		return DebugUtilities.ObjectNames.GetFullName(obj);
	}

	public static float CalculatePercentage(this float value, float min, float max, bool clamp = false)
	{
		return UnityUtilities.CalculatePercentage(value, min, max, clamp);
	}

	public static float ApplyPercentage(this float percentage, float min, float max)
	{
		return UnityUtilities.ApplyPercentage(percentage, min, max);
	}

	/// <summary>
	/// string.Format with the string as the format, e.g. "Dirty {0}".FormatWith(name).
	/// </summary>
	public static string FormatWith(this string format, params object[] args)
	{
		return string.Format(format, args);
	}

	/// <summary>
	/// Takes the transform out of its parent, keeping its world placement, so that its local
	/// position, rotation and scale are its world ones.
	/// </summary>
	public static void EnsureWorldSpaceIsLocalSpace(this Transform transform)
	{
		if (transform.parent != null)
		{
			transform.SetParent(null, true);
		}
	}
}
