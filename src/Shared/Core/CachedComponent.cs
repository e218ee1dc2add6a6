using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Where a CachedComponent looks for its component. The names that mean the same place share a
/// value.
/// </summary>
public enum ESourceOfCachedComponent
{
	/// <summary>On the owner's game object.</summary>
	Self = 0,
	SELF = Self,
	OnSelf = Self,
	FromSelf = Self,
	fromSelf = Self,
	kFromSelf = Self,
	kOnSelt = Self,
	kLocal = Self,
	This = Self,
	ThisComponent = Self,
	ThisObject = Self,
	ThisGameObject = Self,
	SelfObject = Self,
	COMPONENT = Self,
	GetComponent = Self,
	GetComponentThroughThis = Self,
	HasToBeAttachedToGameObject = Self,
	AtThisGameobject_OnlyInScene = Self,

	/// <summary>On the owner's game object or below it.</summary>
	Children = 1,
	GetComponentInChildren = Children,
	InChildren = Children,
	OnChildren = Children,
	ChildOrSelfObject = Children,
	ThereAndInChildren = Children,

	/// <summary>On the owner's game object or above it.</summary>
	Parent = 2,
	Parents = Parent,
	FromParent = Parent,
	UpwardsHierarchy = Parent,
	InThisGameObjectOrParent = Parent,
	OwnerObject = Parent,

	/// <summary>On the owner's game object, then above it, then below it.</summary>
	Any = 3,
	ComponentOnSelfOrParentOrChild = Any,

	/// <summary>Anywhere in the loaded scenes.</summary>
	FindInScene = 4,
	Singleton = FindInScene,
}

/// <summary>
/// Common part of every CachedComponent: the owner it searches from.
/// </summary>
public abstract class CachedComponent
{
	/// <summary>
	/// The source names as reached through the class.
	/// </summary>
	public static class ESourceOfCachedComponent
	{
		public const global::ESourceOfCachedComponent Any = global::ESourceOfCachedComponent.Any;
		public const global::ESourceOfCachedComponent kOnSelt = global::ESourceOfCachedComponent.kOnSelt;
	}

	private static readonly Dictionary<Type, FieldInfo[]> ownerlessFields = new Dictionary<Type, FieldInfo[]>();

	protected Component owner;

	/// <summary>
	/// Gives the behaviour's cached components that were made without an owner (in field
	/// initialisers) the behaviour as owner.
	/// </summary>
	internal static void BindOwner(Component behaviour)
	{
		foreach (FieldInfo field in GetFields(behaviour.GetType()))
		{
			// A [ParentComponent] field that nothing made is filled from the object and its parents, as the inspector sets it up.
			if (field.GetValue(behaviour) == null && field.IsDefined(typeof(ParentComponentAttribute), false))
				field.SetValue(behaviour, Activator.CreateInstance(field.FieldType, behaviour, global::ESourceOfCachedComponent.Parent, true, false, false, false));
			if (field.GetValue(behaviour) is CachedComponent cached && cached.owner == null)
				cached.owner = behaviour;
		}
	}

	private static FieldInfo[] GetFields(Type type)
	{
		if (ownerlessFields.TryGetValue(type, out FieldInfo[] fields))
			return fields;

		var found = new List<FieldInfo>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (typeof(CachedComponent).IsAssignableFrom(field.FieldType))
					found.Add(field);
			}
		}

		fields = found.ToArray();
		ownerlessFields[type] = fields;
		return fields;
	}
}

/// <summary>
/// A component that its owner finds once, on first use, and keeps. It is looked up again only
/// when it was not found or has been destroyed.
/// </summary>
public class CachedComponent<T> : CachedComponent
{
	private readonly global::ESourceOfCachedComponent source;
	private readonly bool searchChildren;
	private readonly bool searchParent;
	private readonly bool includeInactive;
	private T component;

	/// <summary>
	/// Made in a field initialiser: the behaviour holding the field becomes the owner when it is
	/// constructed.
	/// </summary>
	public CachedComponent(bool checkForComponentInChildren)
	{
		searchChildren = checkForComponentInChildren;
	}

	public CachedComponent(Component owner, bool checkForComponentInChildren = false, bool cacheChildObjects = false)
	{
		this.owner = owner;
		searchChildren = checkForComponentInChildren;
		includeInactive = cacheChildObjects;
	}

	/// <summary>
	/// cacheOnAwake and allowExpensiveSearch are accepted for the callers: the look-up here always
	/// happens on first use.
	/// </summary>
	public CachedComponent(Component owner, global::ESourceOfCachedComponent source, bool cacheOnAwake = true, bool searchParent = false, bool includeInactive = false, bool allowExpensiveSearch = false)
	{
		this.owner = owner;
		this.source = source;
		this.searchParent = searchParent;
		this.includeInactive = includeInactive;
	}

	/// <summary>
	/// staticComponent is accepted for the callers: every component found is kept while it lives.
	/// recursive also searches below the owner.
	/// </summary>
	public CachedComponent(Component owner, global::ESourceOfCachedComponent source, bool staticComponent, bool recursive)
	{
		this.owner = owner;
		this.source = source;
		searchChildren = recursive;
	}

	public T GetComponent
	{
		get
		{
			if (!IsAlive(component) && owner != null)
				component = Find();
			return component;
		}
	}

	public static implicit operator T(CachedComponent<T> cached)
	{
		return cached == null ? default : cached.GetComponent;
	}

	private T Find()
	{
		T found;
		switch (source)
		{
			case global::ESourceOfCachedComponent.Children:
				found = owner.GetComponentInChildren<T>(includeInactive);
				break;
			case global::ESourceOfCachedComponent.Parent:
				found = owner.GetComponentInParent<T>(includeInactive);
				break;
			case global::ESourceOfCachedComponent.Any:
				found = owner.GetComponent<T>();
				if (!IsAlive(found))
					found = owner.GetComponentInParent<T>(includeInactive);
				if (!IsAlive(found))
					found = owner.GetComponentInChildren<T>(includeInactive);
				break;
			case global::ESourceOfCachedComponent.FindInScene:
				found = Object.FindObjectOfType(typeof(T), includeInactive) is T inScene ? inScene : default;
				break;
			default:
				found = owner.GetComponent<T>();
				break;
		}

		if (!IsAlive(found) && searchChildren)
			found = owner.GetComponentInChildren<T>(includeInactive);
		if (!IsAlive(found) && searchParent)
			found = owner.GetComponentInParent<T>(includeInactive);
		return IsAlive(found) ? found : default;
	}

	private static bool IsAlive(T value)
	{
		return value is Object unityObject ? unityObject != null : value != null;
	}
}
