/*
 * Spawns a pooled object while this component is enabled, keeps it on this transform every frame,
 * and hands it back with a remaining lifetime when the component is disabled.
 */
using UnityEngine;

public class ZS_CreatePooledObject : ZS_MonoBehaviour
{
	[SerializeField]
	private ZS_PoolObject pooledObject;

	[SerializeField]
	private float lifeOnDeath = 1f;

	private ZS_PoolObject instance;

	protected void Awake()
	{
		// Makes sure the pool has two copies of the prefab ready before the first spawn.
		ZS_GlobalPoolingSystem.EnsurePrefabs(pooledObject, 2);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void OnEnable()
	{
		Transform transform = base.transform;
		instance = ZS_GlobalPoolingSystem.SpawnPrefab(pooledObject, (ZS_Vector3)transform.position, transform.rotation);
	}

	protected void OnDisable()
	{
		if (instance != null)
		{
			// The instance is not released at once but gets lifeOnDeath seconds left; the
			// reference is then cleared so LateUpdate stops moving it.
			instance.SetLife(lifeOnDeath);
			instance = null;
		}
	}

	protected void LateUpdate()
	{
		// Following in LateUpdate puts the copy at this object's final position and rotation for
		// the frame.
		if ((bool)instance)
		{
			Transform instanceTransform = instance.transform;
			Transform selfTransform = base.transform;
			instanceTransform.position = selfTransform.position;
			instanceTransform.rotation = selfTransform.rotation;
		}
	}
}
