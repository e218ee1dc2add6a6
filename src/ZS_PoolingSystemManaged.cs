/*
 * Tracks live instances and caps them at maxInstances. When the pool is empty and the cap is
 * reached, Revive first kills the oldest live instance so that it can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ZS_PoolingSystemManaged<T> : ZS_PoolingSystem<T>
	where T : ZS_PoolObject
{
	public int Alive {
		get {
			return alive.Count;
		}
	}

	private List<T> alive = new List<T>();

	public int maxInstances = int.MaxValue;

	public ZS_PoolingSystemManaged() {
	}

	public ZS_PoolingSystemManaged(int maxInstances, T prefab) {
		this.maxInstances = maxInstances;
		SetPrefab(prefab);
	}

	override public void Kill(T instance) {
		base.Kill(instance);
		alive.Remove(instance);
	}

	override public T Revive(ZS_Vector3 position, Quaternion rotation, Transform parent, bool localSpace = true) {
		if(pool.Count == 0 && Alive >= maxInstances) {
			// Revived instances are appended, so index 0 is the oldest live one.
			Kill(alive[0]);
		}
		T @return = base.Revive(position, rotation, parent, localSpace);
		alive.Add(@return);
		return @return;
	}

	override protected void OnInstantiated(T instance) {
		base.OnInstantiated(instance);
		// Instances made by the base Instantiate are added here and removed again by the Kill that
		// follows.
		alive.Add(instance);
	}
}
