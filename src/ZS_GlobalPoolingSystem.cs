/*
 * Keeps one pool per prefab so spawns reuse dead objects instead of instantiating new ones. The
 * first request for a prefab builds a ZS_PoolingSystem<T>, parents its holder under a shared root
 * that survives scene loads, and stores it by the prefab's instance ID. Every spawn overload and
 * EnsurePrefabs go through that lookup and then call Revive or EnsureCount on the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_GlobalPoolingSystem
{
    private GameObject deadObjectPoolParent;
    private GameObject deadObjectPool
    {
        get
        {
            // Unity's null check also covers a destroyed root, so the root is looked up by name
            // first and only rebuilt, and marked to survive scene loads, when none exists.
            if (deadObjectPoolParent == null)
            {
                deadObjectPoolParent = GameObject.Find("PoolingSystemParent");
                if (deadObjectPoolParent == null)
                {
                    deadObjectPoolParent = new GameObject("PoolingSystemParent");
                    GameObject.DontDestroyOnLoad(deadObjectPoolParent);
                }
            }

            return deadObjectPoolParent;
        }
    }

    public struct PoolList
    {
        public ZS_IPoolingSystem poolingSystem;
    }

    private Dictionary<int, PoolList> listOfDeadobj = new Dictionary<int, PoolList>();

    private static readonly ZS_GlobalPoolingSystem instance = new ZS_GlobalPoolingSystem();

    /// <summary>
    /// Returns the pool for the prefab, creating and registering it on first use; the holder name
    /// carries the instance ID so that same-named prefabs stay apart.
    /// </summary>
    private ZS_PoolingSystem<T> GetValidList<T>(T prefab) where T : ZS_PoolObject
    {
        PoolList list;
        int name = prefab.GetInstanceID();
        bool found = listOfDeadobj.TryGetValue(name, out list);
        if (!found)
        {
            ZS_PoolingSystem<T> pool = new ZS_PoolingSystem<T>();
            Transform commonParent = new GameObject($"PrefabLis-{prefab.name}-{name}").transform;
            commonParent.SetParent(deadObjectPool.transform);
            pool.SetCommonTransform(commonParent);
            pool.SetPrefab(prefab);
            
            // PoolList is a struct, so this local copy must be written back into the dictionary
            // for the new pool to be kept.
            list.poolingSystem = pool;
            listOfDeadobj[name] = list;
        }

        // The cast fails when the same prefab was first pooled under a different T; the details
        // are logged before the exception propagates.
        try
        {
            return (ZS_PoolingSystem<T>) list.poolingSystem;
        }
        catch (InvalidCastException ex)
        {
            DebugWrapper.LogException($"Failed to cast {list.poolingSystem.GetType()} to {typeof(ZS_PoolingSystem<T>).Name}, found = {found}", DebugWrapper.ErrorSeverity.Client);
            throw ex;
        }
    }

    public static T SpawnPrefab<T>(T prefab, ZS_Vector3 position, bool localSpace = true) where T : ZS_PoolObject
    {
        return SpawnPrefab(prefab, position, Quaternion.identity, null, localSpace);
    }

    public static T SpawnPrefab<T>(T prefab, ZS_Vector3 position, Quaternion rotation, Transform parent = null, bool localSpace = true) where T : ZS_PoolObject
    {
        return Instance.GetValidList(prefab).Revive(position, rotation, parent, localSpace);
    }

    /// <param name="parent">The parent for the object</param>
    /// <param name="localSpace">If we should set local position of the object or global</param>
    public static T SpawnPrefab<T>(T prefab, Transform parent = null, bool localSpace = true, bool warnIfPoolNotFound = false) where T : ZS_PoolObject
    {
        // Checked before GetValidList, which would create the pool and hide that none was made
        // ahead of time.
        if (warnIfPoolNotFound && !Instance.listOfDeadobj.ContainsKey(prefab.GetInstanceID()))
        {
            Debug.LogWarning($"No pool for {prefab.name} was ensured before spawning; one is made now", prefab);
        }
        return Instance.GetValidList(prefab).Revive(ZS_Vector3.zero, Quaternion.identity, parent, localSpace);
    }

    /// <summary>
    /// Will ensure that there are at least count amount of objects of the given prefab available for spawning
    /// </summary>
    public static void EnsurePrefabs<T>(T prefab, int count = 1) where T : ZS_PoolObject
    {
        // A null prefab is ignored here, while the spawn methods read its instance ID at once.
        if (prefab == null)
        {
            return;
        }
        
        instance.GetValidList(prefab).EnsureCount(count);
    }

    public static ZS_GlobalPoolingSystem Instance => instance;

    public Dictionary<int,PoolList> Dictionary => listOfDeadobj;

    public Transform DeadObjectParent => deadObjectPool.transform;
}
