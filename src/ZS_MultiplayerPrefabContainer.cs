/*
 * Scriptable asset that maps prefab objects to NetworkedPrefabIDs by their position in a
 * serialized list, so reordering the list changes every ID. The static lookups load the asset
 * lazily from Resources under NetworkedPrefabs on first use and keep it in a static field; a null
 * object maps straight to the invalid ID without loading.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NetworkedPrefabs.asset", menuName = "ZombieSurvival/Networked Prefabs")]
public class ZS_MultiplayerPrefabContainer : SharedScriptableObject
{
	public static readonly NetworkedPrefabID kInvalidId = NetworkedPrefabID.Invalid;

	[System.Serializable]
	struct PrefabObject
	{
		public string originalPath;
		public Object obj; 
	}

	private static ZS_MultiplayerPrefabContainer instance;
	[SerializeField] List<PrefabObject> prefabList;

	protected override void OnValidate()
	{
		base.OnValidate();
	}
	
	/// <summary>
	/// Linear search by reference; the index becomes a byte ID and index 255 equals the invalid
	/// marker, so the list holds at most 255 usable entries.
	/// </summary>
	NetworkedPrefabID GetPrefabIDInternal(Object obj)
	{
		for (int i = 0; i < prefabList.Count; ++i)
			if (prefabList[i].obj == obj)
				return (NetworkedPrefabID)i;
		
		DebugWrapper.LogException(string.Format("The given object of {0} has not been added to the Resources/NetworkedPrefabs list", obj), DebugWrapper.ErrorSeverity.crash);
		return kInvalidId;
	}

	Object GetObjectInternal(NetworkedPrefabID id)
	{
		if (id.ID < 0 || id.ID >= prefabList.Count || id == kInvalidId)
		{
			DebugWrapper.LogException(string.Format("Invalid id given of {0}", id), DebugWrapper.ErrorSeverity.minor);
			return null;
		}

		return prefabList[id].obj;
	}

	static void EnsureCreated()
	{
		if (instance == null)
		{
			instance = Resources.Load<ZS_MultiplayerPrefabContainer>("NetworkedPrefabs");
		}
	}

	public static NetworkedPrefabID GetPrefabID(Object obj)
	{
		if (obj == null)
			return NetworkedPrefabID.Invalid;
		EnsureCreated();
		return instance.GetPrefabIDInternal(obj);
	}
	
	/// <summary>
	/// Returns null for an invalid ID, for an out-of-range index, or when the stored object is not
	/// a T.
	/// </summary>
	public static T GetObject<T>(NetworkedPrefabID id) where T : Object
	{
		if (!id.IsValid())
			return default(T);
		EnsureCreated();
		return instance.GetObjectInternal(id) as T;
	}
}
