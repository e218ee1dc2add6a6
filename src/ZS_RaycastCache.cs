/*
 * Pooled holder of a fixed 50-slot RaycastHit array, with a helper that sorts its filled entries
 * by hit distance using one shared comparer.
 */
using System;
using UnityEngine;

public class ZS_RaycastCache : PooledObject
{
	public class RaycastComparer : QuickSort.ValueGetter<RaycastHit>
	{
		public override float GetValue(RaycastHit obj)
		{
			return obj.distance;
		}
	}

	public RaycastHit[] hits = new RaycastHit[50];

	public static readonly RaycastComparer kRaycastComparer = new RaycastComparer();

	/// <summary>
	/// collisions is the count of filled slots. Only indexes 0 to collisions-1 are sorted, in
	/// place; for example, 3 sorts hits[0] through hits[2].
	/// </summary>
	public void SortByDistance(int collisions)
	{
		QuickSort.Sort(hits, 0, collisions - 1, kRaycastComparer);
	}
}
