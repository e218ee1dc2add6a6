using System.Collections.Generic;

/// <summary>
/// In-place quick sort of part of an array or list, ascending by a float that a ValueGetter reads
/// from each entry. Allocates nothing.
/// </summary>
public static class QuickSort
{
	/// <summary>
	/// Reads the float that entries are sorted by.
	/// </summary>
	public abstract class ValueGetter<T>
	{
		public abstract float GetValue(T obj);
	}

	/// <summary>
	/// Sorts the entries from low to high, both indices included; high below low sorts nothing.
	/// </summary>
	public static void Sort<T>(IList<T> list, int low, int high, ValueGetter<T> getter)
	{
		while (low < high)
		{
			int pivot = Partition(list, low, high, getter);
			// Recursing into the smaller part keeps the stack depth logarithmic.
			if (pivot - low < high - pivot)
			{
				Sort(list, low, pivot - 1, getter);
				low = pivot + 1;
			}
			else
			{
				Sort(list, pivot + 1, high, getter);
				high = pivot - 1;
			}
		}
	}

	/// <summary>
	/// Lomuto partition around the middle entry; returns where the pivot ends up.
	/// </summary>
	private static int Partition<T>(IList<T> list, int low, int high, ValueGetter<T> getter)
	{
		Swap(list, low + (high - low) / 2, high);
		float pivotValue = getter.GetValue(list[high]);
		int store = low;
		for (int i = low; i < high; i++)
		{
			if (getter.GetValue(list[i]) < pivotValue)
			{
				Swap(list, i, store);
				store++;
			}
		}
		Swap(list, store, high);
		return store;
	}

	private static void Swap<T>(IList<T> list, int a, int b)
	{
		T temp = list[a];
		list[a] = list[b];
		list[b] = temp;
	}
}
