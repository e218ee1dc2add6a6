/*
 * Creates the dynamic content objects once per run: a single GameObject carrying the manager and
 * the database, version-check and strings downloaders, each of which starts its download when
 * enabled.
 */
using UnityEngine;

public class ZS_DynamicContentManager : PersistentSingleton <ZS_DynamicContentManager>
{
	// Methods
	public static void Initialise ()
	{
		// The static flag makes repeated calls do nothing, so only one manager object is ever
		// created by this method.
		if ( !sIsInitialised ) {
			sIsInitialised = true;

			GameObject _managerObject = new GameObject ( "DynamicContentManager" );
			_managerObject.AddComponent<ZS_DynamicContentManager> ();
			_managerObject.AddComponent<ZS_DynamicContentDatabase> ();
			_managerObject.AddComponent<ZS_DynamicContentVersionChecker> ();
			_managerObject.AddComponent <ZS_DynamicContentStrings> ();
		}
	}

	// Fields
	private static bool sIsInitialised = false;
}
