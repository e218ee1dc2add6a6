// Stand-in for the inspector package's Sirenix.OdinInspector.ReadOnlyAttribute: marks a field shown but not editable in the inspector.
using System;

namespace Sirenix.OdinInspector
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class ReadOnlyAttribute : Attribute
	{
	}
}
