using UnityEngine;

namespace DalvoLin
{
	/// <summary>
	/// Build information for menus and tools; a game may extend it.
	/// </summary>
	public class EditorUtilities
	{
		/// <summary>
		/// The version the application was built as, e.g. "1.4.2".
		/// </summary>
		public static string ApplicationVersion
		{
			get { return Application.version; }
		}
	}
}
