using System;
using System.Collections.Generic;

/// <summary>
/// Sorting that keeps equal entries in their order.
/// </summary>
public static class SortingAlgorithms
{
	/// <summary>
	/// Stable insertion sort, in place, ascending by comparison.
	/// </summary>
	public static void SortList<T>(List<T> list, Comparison<T> comparison)
	{
		for (int i = 1; i < list.Count; i++)
		{
			T item = list[i];
			int j = i - 1;
			while (j >= 0 && comparison(list[j], item) > 0)
			{
				list[j + 1] = list[j];
				j--;
			}
			list[j + 1] = item;
		}
	}
}
