using UnityEngine;

namespace DebugUtilities
{
	/// <summary>
	/// Names that say where an object sits, for log messages.
	/// </summary>
	public static class ObjectNames
	{
		/// <summary>
		/// A game object or component gives its hierarchy path, e.g. "Level/Zombies/Grunt"; a
		/// component adds its type, e.g. "Level/Zombies/Grunt (ZS_ZombieController)". Other objects
		/// give their name.
		/// </summary>
		public static string GetFullName(Object obj)
		{
			if (obj == null)
			{
				return "null";
			}
			Component component = obj as Component;
			GameObject gameObject = component != null ? component.gameObject : obj as GameObject;
			if (gameObject == null)
			{
				return obj.name;
			}
			string path = gameObject.name;
			for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}
			return component != null ? path + " (" + component.GetType().Name + ")" : path;
		}
	}
}
