/*
 * Counts how often pairs of objects stay in contact. The tallies are shared by every instance in
 * one static list keyed by both objects' hierarchy paths, and can be copied into an inspector
 * array to view them.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_CollisionTest : MonoBehaviour
{
	[System.Serializable]
	public class Structure
	{
		public string pathA;
		public string pathB;
		public int collisions;
	}

	public bool shouldPrint;
	public Structure[] localList;

	/// <summary>
	/// These are static, so every instance adds to the same count and list, and they persist until
	/// the domain reloads.
	/// </summary>
	private static int Collisions = 0;
	public static List<Structure> collisionList = new List<Structure>();

	private int lastCollisions;

	private void OnCollisionStay(Collision collision)
	{
		Collisions++;
		string fullName = UnityUtilities.GetFullName(base.gameObject);
		string fullName2 = UnityUtilities.GetFullName(collision.collider.gameObject);
		// Both orderings are built, so a pair reported from either object matches the same entry;
		// for objects X and Y, A is "X==Y" and B is "Y==X".
		string A = fullName + "==" + fullName2;
		string B = fullName2 + "==" + fullName;
		Structure structure = null;
		foreach (Structure collision2 in collisionList)
		{
			if (collision2.pathA == A || collision2.pathA == B)
			{
				if (collision2.pathB == A || collision2.pathB == B)
				{
					structure = collision2;
					break;
				}
			}
		}
		if (structure == null)
		{
			structure = new Structure();
			structure.pathA = A;
			structure.pathB = B;
			collisionList.Add(structure);
		}
		structure.collisions++;
	}

	protected void Update()
	{
		// The array is only refreshed while printing is on, when it is non-null and its length
		// differs from the shared list, so a null array is never filled.
		if (shouldPrint && localList != null && localList.Length != collisionList.Count)
		{
			localList = collisionList.ToArray();
		}
	}
}
