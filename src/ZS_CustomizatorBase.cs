using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for customisation elements that share an Id and keep their last set value in currentValue.
/// In Awake each element registers itself with the elements in its dependencies list. ChangeValue
/// stores the value and calls UpdateDependencies on every registered element, which turns itself
/// off when none of its dependencies is active, or otherwise applies its own stored value again.
/// </summary>
public abstract class ZS_CustomizatorBase : ZS_MonoBehaviour
{
	[SerializeField]
	private string id;

	[SerializeField]
	private string displayName;

	[SerializeField]
	private ZS_CustomizatorBase[] dependencies;

	private List<ZS_CustomizatorBase> isDependingOn = new List<ZS_CustomizatorBase>();

	/// <summary>
	/// Minus one until a value is applied; an element updated by a dependency before then gets
	/// minus one back.
	/// </summary>
	private int currentValue = -1;

	public string Id
	{
		get
		{
			return id;
		}
	}

	public string DisplayName
	{
		get
		{
			return displayName;
		}
	}

	/// <summary>
	/// Met when the list is empty or when at least one dependency's GameObject is active; not all
	/// of them need to be active.
	/// </summary>
	public bool IsDependenciesMet
	{
		get
		{
			if (dependencies == null || dependencies.Length == 0)
			{
				return true;
			}
			ZS_CustomizatorBase[] array = dependencies;
			foreach (ZS_CustomizatorBase zS_CustomizatorBase in array)
			{
				if (zS_CustomizatorBase.gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
	}

	protected virtual void Awake()
	{
		ZS_CustomizatorBase[] array = dependencies;
		foreach (ZS_CustomizatorBase zS_CustomizatorBase in array)
		{
			zS_CustomizatorBase.isDependingOn.Add(this);
		}
	}

	protected void Updated()
	{
		foreach (ZS_CustomizatorBase item in isDependingOn)
		{
			item.UpdateDependencies();
		}
	}

	private void UpdateDependencies()
	{
		if (!IsDependenciesMet)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			// Calls ChangeValue again, which calls Updated, so the update passes on through chains
			// of dependent elements.
			ChangeValue(currentValue);
		}
	}

	public abstract ZS_CustomizatorParent.Type GetCustomType();

	public abstract int GetValue();

	public virtual void ChangeValue(int value)
	{
		currentValue = value;
		Updated();
	}
}
