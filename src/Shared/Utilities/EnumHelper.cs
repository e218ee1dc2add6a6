using System;

/// <summary>
/// An enum's values and names, read once per enum type.
/// </summary>
public static class EnumHelper<T> where T : struct
{
	private static readonly T[] sValues = (T[])Enum.GetValues(typeof(T));

	private static readonly string[] sNames = Enum.GetNames(typeof(T));

	public static readonly int Count = sValues.Length;

	/// <summary>
	/// The values in declaration order. The array is shared, so callers must not change it.
	/// </summary>
	public static T[] GetValues()
	{
		return sValues;
	}

	/// <summary>
	/// The names in declaration order. The array is shared, so callers must not change it.
	/// </summary>
	public static string[] GetNames()
	{
		return sNames;
	}

	public static string GetName(T value)
	{
		return Enum.GetName(typeof(T), value);
	}

	/// <summary>
	/// True when text names one of the values (or is one as a number); value is default otherwise.
	/// </summary>
	public static bool Parse(out T value, string text, bool ignoreCase = false)
	{
		return Enum.TryParse(text, ignoreCase, out value) && Enum.IsDefined(typeof(T), value);
	}
}
