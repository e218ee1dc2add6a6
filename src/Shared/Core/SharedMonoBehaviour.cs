using System;
using UnityEngine;

/// <summary>
/// Base of the shared library's and the game's behaviours: overridable engine messages, the
/// editor-time validation hook, and component look-ups that fill a field in place.
/// </summary>
public class SharedMonoBehaviour : SharedMonoBehaviourBase
{
	/// <summary>
	/// Passed to the validation of parts a behaviour owns.
	/// </summary>
	public struct OnValidateStruct
	{
	}

	public SharedMonoBehaviour()
	{
		// Field initialisers have run by now: cached components made there learn their owner.
		CachedComponent.BindOwner(this);
	}

	/// <summary>
	/// The editor validates a behaviour's serialized references before the game runs. No editor
	/// has run here, so Awake validates once first; a failing validation is logged and the
	/// behaviour still wakes.
	/// </summary>
	protected virtual void Awake()
	{
		try
		{
			OnValidate();
		}
		catch (Exception exception)
		{
			Debug.LogException(exception, this);
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnValidate()
	{
	}

	/// <summary>
	/// Before a build is saved: references that go into bundles are moved out.
	/// </summary>
	protected virtual void OnBuildSave()
	{
	}

	/// <summary>
	/// After a build is saved: what OnBuildSave moved is put back.
	/// </summary>
	protected virtual void OnBuildRestore()
	{
	}

	/// <summary>
	/// Logs an error naming the field when obj is not assigned; true when it is.
	/// </summary>
	protected bool ObjectAssigned(UnityEngine.Object obj, string fieldName)
	{
		return UnityUtilities.ObjectAssigned(obj, fieldName, this);
	}

	/// <summary>
	/// This behaviour's hierarchy path, e.g. "Level/Zombies/Grunt (ZS_ZombieController)".
	/// </summary>
	public string GetFullName()
	{
		return UnityUtilities.GetFullName(this);
	}

	public T GetOrAddComponent<T>() where T : Component
	{
		T component = GetComponent<T>();
		return component != null ? component : gameObject.AddComponent<T>();
	}

	public bool GetComponent<T>(out T component)
	{
		component = GetComponent<T>();
		return IsSet(component);
	}

	public bool GetComponents<T>(out T[] components)
	{
		components = GetComponents<T>();
		return components.Length > 0;
	}

	public bool GetComponentInChildren<T>(out T component, bool includeInactive = false)
	{
		component = GetComponentInChildren<T>(includeInactive);
		return IsSet(component);
	}

	public bool GetComponentsInChildren<T>(out T[] components, bool includeInactive = false)
	{
		components = GetComponentsInChildren<T>(includeInactive);
		return components.Length > 0;
	}

	public bool GetComponentInChildren<T>(bool includeInactive, out T component)
	{
		return GetComponentInChildren(out component, includeInactive);
	}

	public bool GetComponentsInChildren<T>(bool includeInactive, out T[] components)
	{
		return GetComponentsInChildren(out components, includeInactive);
	}

	public bool GetComponentInParent<T>(out T component)
	{
		component = GetComponentInParent<T>();
		return IsSet(component);
	}

}

/// <summary>
/// The look-ups that take a field by ref: a field already set keeps its value, an empty one is
/// looked up. They sit one class below the out forms because one class cannot overload on ref
/// and out alone.
/// </summary>
public class SharedMonoBehaviourBase : MonoBehaviour
{
	public bool GetComponents<T>(ref T[] components)
	{
		if (components == null || components.Length == 0)
			components = GetComponents<T>();
		return components.Length > 0;
	}

	public bool GetComponentInChildren<T>(ref T component, bool includeInactive = false)
	{
		if (!IsSet(component))
			component = GetComponentInChildren<T>(includeInactive);
		return IsSet(component);
	}

	public bool GetComponentsInChildren<T>(ref T[] components, bool includeInactive = false)
	{
		if (components == null || components.Length == 0)
			components = GetComponentsInChildren<T>(includeInactive);
		return components.Length > 0;
	}

	public bool GetComponentInParent<T>(ref T component)
	{
		if (!IsSet(component))
			component = GetComponentInParent<T>();
		return IsSet(component);
	}

	protected static bool IsSet<T>(T component)
	{
		return component is UnityEngine.Object unityObject ? unityObject != null : component != null;
	}
}

/// <summary>
/// A shared behaviour for objects that are set up before they first wake.
/// </summary>
public class PreAwakeSharedMonoBehaviour : SharedMonoBehaviour
{
}

/// <summary>
/// Base of the shared library's and the game's data assets.
/// </summary>
public class SharedScriptableObject : ScriptableObject
{
	protected virtual void OnValidate()
	{
	}
}
