using PlatformService;
using UnityEngine;

/// <summary>
/// Ownership of the packages sold on the platform and their store pages.
/// </summary>
public class PlatformIntegration_DLC
{
	public bool DoOwnDLC(PlatformPackage package)
	{
		return package != null && PlatformAccount.OwnsPackage(package.id);
	}

	public string GetDLCName(PlatformPackage package)
	{
		return package != null ? package.name : string.Empty;
	}

	/// <summary>The package's store page (a DLC's, or another game's); the stand-in platform shows none.</summary>
	public void OpenToPackagePage(PlatformPackage package, bool isDLC)
	{
		Debug.Log(string.Format("Store page of {0} {1} ({2})", isDLC ? "DLC" : "game", GetDLCName(package), package != null ? package.id : 0));
	}
}
