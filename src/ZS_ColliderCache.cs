/*
 * Pooled holder of a fixed 50-slot collider array that callers reuse between queries.
 */
using UnityEngine;

public class ZS_ColliderCache : PooledObject
{
	public Collider[] colliders = new Collider[50];
}
