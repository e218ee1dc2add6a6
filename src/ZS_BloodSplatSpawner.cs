/*
 * Pools every collider prefab on Awake. In play mode, Explode spawns a random number of blood
 * colliders at the spawner, each with a random scale, a direction scattered around the given one,
 * an impulse and a lifetime. The context-menu entry explodes upwards.
 */
using UnityEngine;
using System;
using Rand = UnityEngine.Random;

public class ZS_BloodSplatSpawner : ZS_MonoBehaviour
{
	[SerializeField] ZS_BloodSplatCollider[] prefabs;
	[SerializeField] RangeInt spawnCount = new RangeInt (0, 10);
	[SerializeField] Range strength;
	[SerializeField] Range life;
	[SerializeField] Range sizeVariationBase, sizeVariationDeviation;
	protected void Awake ()
	{
		foreach (var p in prefabs)
			ZS_GlobalPoolingSystem.EnsurePrefabs (p);
	}
	[ContextMenu ("Explode")]
	void Explode ()
	{
		Explode (ZS_Vector3.up);
	}
	public void Explode (ZS_Vector3 direction)
	{
		if (Application.isPlaying)
		{
			// The count is a float, so the loop rounds up: 3.4 gives spawns for i = 0 to 3, which
			// is four pieces.
			float spawned = RandWrapper.Random ((float)spawnCount.min, (float)spawnCount.max);
			for (int i = 0; i < spawned; i++)
			{
				var go = ZS_GlobalPoolingSystem.SpawnPrefab (
					RandWrapper.Random (prefabs), 
					this.transform);
				// The piece is spawned as a child of this transform, so zero local position puts
				// it at the spawner.
				go.transform.localPosition = Vector3.zero;
				// All axes share one base scale, and each axis adds its own deviation, so pieces
				// are roughly uniform but slightly stretched.
				float initialScale = RandWrapper.Random (sizeVariationBase.min, sizeVariationBase.max);
				go.transform.localScale = 
					new Vector3 (
						initialScale + RandWrapper.Random(sizeVariationDeviation.min, sizeVariationDeviation.max),
						initialScale + RandWrapper.Random (sizeVariationDeviation.min, sizeVariationDeviation.max),
						initialScale + RandWrapper.Random (sizeVariationDeviation.min, sizeVariationDeviation.max)
					);
				go.gameObject.SetActive (true);
				// Rotates the direction by up to 45 degrees about X and Y, with no Z roll, which
				// scatters pieces in a cone around it.
				var direc =
					Quaternion.Euler (new Vector3 (
						RandWrapper.Random (-45f, 45f),
						RandWrapper.Random (-45f, 45f),
						0)) * (Vector3)direction;
				float st = RandWrapper.Random (strength.min, strength.max);
				go.ObjectsRigidbody.AddForce (direc * st, ForceMode.Impulse);
				go.SetLife (RandWrapper.Random (life.min, life.max));
			}
		}
	}
}
