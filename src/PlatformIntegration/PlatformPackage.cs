/// <summary>
/// A package sold on the platform (a DLC or another game), by its id; set in the inspector.
/// </summary>
[System.Serializable]
public class PlatformPackage
{
	public uint id;
	public string name;
}
