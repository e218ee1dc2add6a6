/*
 * Collects every customisation element under this object, active or not, and groups them by Id
 * into Element records of type, current value, allowed minimum and maximum, and display name.
 * Toggles give a range of 0 to 1, textures a range of 0 to their last material index, and Range
 * elements sharing an Id are numbered in hierarchy order, which also sets each one's index.
 * ChangeValue and RandomiseElement apply a value to every element with a matching Id whose
 * dependencies are met.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_CustomizatorParent : ZS_MonoBehaviour
{
	public enum Type
	{
		Toggle,
		Range,
		Texture
	}

	public struct Element
	{
		public Type type;

		public int value;

		public int min;

		public int max;

		public string displayName;
	}

	private ZS_CustomizatorBase[] elements;

	private bool initialised;

	protected void Awake()
	{
		Initialise();
	}

	private void Initialise()
	{
		if (!initialised)
		{
			initialised = true;
			elements = GetComponentsInChildren<ZS_CustomizatorBase>(includeInactive: true);
			InitialiseElements();
		}
	}

	[ContextMenu("Randomise")]
	public void RandomiseElement()
	{
		// Each Id is set to a random value between its min and max, both included.
		Dictionary<string, Element> dictionary = ReturnAllElements(elements);
		foreach (KeyValuePair<string, Element> item in dictionary)
		{
			ChangeValue(item.Key, RandWrapper.RandomInclusive(item.Value.min, item.Value.max));
		}
	}

	private void InitialiseElements()
	{
		elements = GetComponentsInChildren<ZS_CustomizatorBase>(includeInactive: true);
	}

	public Dictionary<string, Element> ReturnAllElements(ZS_CustomizatorBase[] parents = null)
	{
		// The parents argument is not read; the elements are always gathered again from this
		// object's children.
		return ReturnAllElementsInternal(this);
	}

	private static Dictionary<string, Element> ReturnAllElementsInternal(ZS_CustomizatorParent parent)
	{
		// Inactive children are included, so Range options that are turned off still count towards
		// the maximum.
		ZS_CustomizatorBase[] componentsInChildren = parent.GetComponentsInChildren<ZS_CustomizatorBase>(includeInactive: true);
		Dictionary<string, Element> dictionary = new Dictionary<string, Element>();
		ZS_CustomizatorBase[] array = componentsInChildren;
		foreach (ZS_CustomizatorBase zS_CustomizatorBase in array)
		{
			switch (zS_CustomizatorBase.GetCustomType())
			{
			case Type.Toggle:
			{
				ZS_CustomizatorToggle zS_CustomizatorToggle = zS_CustomizatorBase as ZS_CustomizatorToggle;
				// For toggles and textures only the first element found with an Id defines the
				// entry; later ones with the same Id are skipped.
				if (!dictionary.ContainsKey(zS_CustomizatorToggle.Id))
				{
					Element value = default(Element);
					value.type = zS_CustomizatorToggle.GetCustomType();
					value.value = zS_CustomizatorToggle.GetValue();
					value.displayName = zS_CustomizatorToggle.DisplayName;
					value.min = 0;
					value.max = 1;
					dictionary[zS_CustomizatorToggle.Id] = value;
				}
				break;
			}
			case Type.Range:
			{
				ZS_CustomizatorRange zS_CustomizatorRange = zS_CustomizatorBase as ZS_CustomizatorRange;
				Element value2;
				// The first Range element with an Id gets index 0 and each later one with that Id
				// one more, so max ends as the count minus one. For example, with three "hair"
				// children where the second is active, the indices are 0, 1 and 2, max is 2 and
				// value is 1.
				if (!dictionary.ContainsKey(zS_CustomizatorRange.Id))
				{
					value2.type = zS_CustomizatorRange.GetCustomType();
					value2.displayName = zS_CustomizatorRange.DisplayName;
					value2.min = 0;
					value2.max = 0;
					value2.value = 0;
				}
				else
				{
					value2 = dictionary[zS_CustomizatorRange.Id];
					if (value2.displayName == "")
					{
						value2.displayName = zS_CustomizatorRange.DisplayName;
					}
					value2.max++;
				}
				zS_CustomizatorRange.SetIndex(value2.max);
				// Only the active element sets the value, so for an Id with no active element the
				// value is 0 or whatever an earlier entry set.
				if (zS_CustomizatorRange.gameObject.activeSelf)
				{
					value2.value = zS_CustomizatorRange.GetValue();
				}
				dictionary[zS_CustomizatorRange.Id] = value2;
				break;
			}
			case Type.Texture:
			{
				ZS_CustomizatorTexture zS_CustomizatorTexture = zS_CustomizatorBase as ZS_CustomizatorTexture;
				if (!dictionary.ContainsKey(zS_CustomizatorTexture.Id))
				{
					Element value3 = default(Element);
					value3.type = zS_CustomizatorTexture.GetCustomType();
					value3.displayName = zS_CustomizatorTexture.DisplayName;
					value3.min = 0;
					// MaxTextures is the last valid material index, so min to max covers every
					// material.
					value3.max = zS_CustomizatorTexture.MaxTextures;
					value3.value = zS_CustomizatorTexture.GetValue();
					dictionary[zS_CustomizatorTexture.Id] = value3;
				}
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		return dictionary;
	}

	public Dictionary<string, Element> GetElements()
	{
		Initialise();
		return ReturnAllElements(elements);
	}

	public void ChangeValue(string id, int value)
	{
		Initialise();
		ZS_CustomizatorBase[] array = elements;
		foreach (ZS_CustomizatorBase zS_CustomizatorBase in array)
		{
			// An element whose dependencies are not met keeps its old value.
			if (zS_CustomizatorBase.Id == id && zS_CustomizatorBase.IsDependenciesMet)
			{
				zS_CustomizatorBase.ChangeValue(value);
			}
		}
	}
}
