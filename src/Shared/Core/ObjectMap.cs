using UnityEngine;

/// <summary>
/// The root of a hierarchy whose parts are found by their game object's name, so a copy of a
/// prefab can hand out its widgets.
/// </summary>
public class ObjectMap : MonoBehaviour
{
	/// <summary>
	/// Sets element to the T on the first object under this one (inactive ones too) named name,
	/// or to null when there is none.
	/// </summary>
	public void GetElement<T>(ref T element, string name) where T : class
	{
		element = Find(transform, name)?.GetComponent<T>();
	}

	private static Transform Find(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
				return child;

			Transform found = Find(child, name);
			if (found != null)
				return found;
		}
		return null;
	}
}
