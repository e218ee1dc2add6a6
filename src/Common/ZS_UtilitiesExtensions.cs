using System;
using UnityEngine;

/// <summary>
/// ZS_Utilities' helpers read as members of the value they work on, e.g. index.WrapNumber(0, count).
/// </summary>
public static class ZS_UtilitiesExtensions
{
	public static int WrapNumber(this int value, int min, int max)
	{
		return ZS_Utilities.WrapNumber(value, min, max);
	}

	public static float WrapNumber(this float value, float min, float max)
	{
		return ZS_Utilities.WrapNumber(value, min, max);
	}

	public static bool IsMethodOverriden(this Type sourceType, string method, Type baseType)
	{
		return ZS_Utilities.IsMethodOverriden(sourceType, method, baseType);
	}

	public static float CalculateAngleDegAdjusted(this ZS_Vector2 vector)
	{
		return ZS_Utilities.CalculateAngleDegAdjusted(vector);
	}

	public static Vector3 ToUnityVector3(this ZS_Vector3 vector)
	{
		return vector;
	}
}
