using UnityEngine;

/// <summary>
/// Shows a field in the inspector without letting it be edited.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

/// <summary>
/// Lets a field be edited in the inspector only while the named field of the same object holds
/// the given value, e.g. [ConditionalEnable("enabled", true)].
/// </summary>
public class ConditionalEnableAttribute : PropertyAttribute
{
	public readonly string fieldName;

	public readonly object value;

	public ConditionalEnableAttribute(string fieldName, object value)
	{
		this.fieldName = fieldName;
		this.value = value;
	}
}

/// <summary>
/// Edits an enum field as a set of flags rather than a single value.
/// </summary>
public class EnumFlagAttribute : PropertyAttribute
{
}

/// <summary>
/// Marks a component reference that is filled from the object's parents.
/// </summary>
public class ParentComponentAttribute : PropertyAttribute
{
}
