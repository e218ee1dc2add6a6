using UnityEngine;

namespace ZS_Math
{
	public static class Maths
	{
		/// <summary>
		/// True when a and b are no farther apart than distance; compares squared lengths.
		/// </summary>
		public static bool IsWithinDistance(float distance, Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude <= distance * distance;
		}
	}
}
