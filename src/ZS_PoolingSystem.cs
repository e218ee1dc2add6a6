/*
 * Keeps a list of inactive instances of one prefab and hands them out again instead of creating
 * new ones. Revive takes the first pooled entry, skipping destroyed ones, or instantiates the
 * prefab when the list is empty; it then parents, places, activates and notifies the object. Kill
 * deactivates the object, returns it to the list and reparents it under the transform given to
 * SetCommonTransform. EnsureCount records how many more instances are wanted, and
 * Instantiate(count) creates and kills them at once to fill the pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ZS_PoolingSystem<T> : ZS_PoolingSystemBase
	where T : ZS_PoolObject
{
	[SerializeField]
	private T prefab;

	private Transform targetTransform;

	public void SetPrefab(T _prefab) {
		prefab = _prefab;
	}

	public T GetPrefab() {
		return prefab;
	}

	virtual public T Revive(bool localSpace = true) {
		return Revive(ZS_Vector3.zero, Quaternion.identity, null, localSpace);
	}

	virtual public T Revive(ZS_Vector3 position, bool localSpace = true) {
		return Revive(position, Quaternion.identity, null, localSpace);
	}

	virtual public T Revive(ZS_Vector3 position, Quaternion rotation, Transform parent = null, bool localSpace = true)  {
		activeInstances++;

		T @return;
		Transform actualParent = null;

		// With no parent given, instances go under a shared "ActivePooledInstances" object, found
		// by name or created, then kept in commonParent.
		if(parent == null) {
			if(commonParent == null) {
				commonParent = GameObject.Find("ActivePooledInstances");
				if(commonParent == null) {
					commonParent = new GameObject("ActivePooledInstances");
				}
			}

			actualParent = commonParent.transform;
		}
		else {
			actualParent = parent;
		}

		bool repeat;
		do {
			repeat = false;
			if(pool.Count > 0) {
				@return = pool[0] as T;
				pool.RemoveAt(0);
				// Equals(null) also catches Unity objects destroyed while pooled; such entries are
				// dropped and the next one is tried.
				if(@return == null || @return.Equals(null)) {
					repeat = true;
				}
				else {
					Transform transform = @return.transform;
					transform.SetParent(actualParent);
					if(localSpace) {
						transform.localPosition = position;
						transform.localRotation = rotation;
					}
					else {
						transform.SetPositionAndRotation(position, rotation);
					}
				}
			}
			else {
				if(localSpace){
					@return = Object.Instantiate(prefab, actualParent);
					Transform transform = @return.transform;
					transform.localPosition = position;
					transform.localRotation = rotation;
				}
				else {
					@return = Object.Instantiate(prefab, position, rotation, actualParent);
				}
			}
		} while(repeat);

		@return.owningPoolingSystem = this;
		@return.gameObject.SetActive(true);
		@return.OnRevive();
		
		return @return;
	}

	public void SetCommonTransform(Transform transform) {
		targetTransform = transform;
	}
	
	virtual public void Kill(T instance) {
		instance.OnKill();
		instance.gameObject.SetActive(false);
		// When SetCommonTransform was never called, targetTransform is null and the killed object
		// moves to the scene root.
		pool.Add(instance);
		instance.transform.SetParent(targetTransform);
	}

	override public void Instantiate(int count) {
		if(prefab == null) {
			toInstantiateCount = 0;
			return;
		}

		for(int i = 0;i < count;++i) {
			// The counter only counts down to 0, so a call can create more instances than
			// EnsureCount asked for.
			if(toInstantiateCount > 0) {
				--toInstantiateCount;
			}

			T instance = Object.Instantiate(prefab);
			OnInstantiated(instance);
			// Kill(T) leaves activeInstances unchanged, so prefilled instances are not counted as
			// active.
			Kill(instance);
		}
	}

	private int activeInstances = 0;

	private int toInstantiateCount = 0;
	public override int ToInstantiateCount {
		get {
			return toInstantiateCount;
		}
		protected set {
			toInstantiateCount = value;
		}
	}

	public void EnsureCount(int count) {
		ZS_GlobalPoolingSystemHelper.Add(this);
		// Example: count 10 with 4 pooled and 3 active gives 10 - 4 - 3 = 3 still to create; the
		// result can be negative.
		int neededCount = count - pool.Count;
		toInstantiateCount = neededCount - activeInstances;
	}

	virtual protected void OnInstantiated(T instance) {
	}

	override public void Kill(GameObject instance) {
		T @object = instance.GetComponent<T>();
		if(@object == null) {
			DebugWrapper.LogException("Someone is trying to kill object of '" + instance + "' for a pooling object of '" + this + "'");
			return;
		}

		// Only this overload decrements activeInstances; Revive increments it.
		--activeInstances;
		Kill(@object);
	}

	override public void RemoveSelf(ZS_PoolObject instance) {
		int count = pool.Count;
		for(int i = 0;i < count;++i) {
			if(pool[i] == instance) {
				pool.RemoveAt(i);
				break;
			}
		}
	}

	protected List<ZS_PoolObject> pool = new List<ZS_PoolObject>();
}
