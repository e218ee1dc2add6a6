/// <summary>
/// Downloads the version-specific database file; its content-change hook is inherited without
/// further handling here.
/// </summary>
public class ZS_DynamicContentDatabase : ZS_DynamicContentVersioned
{
	// Properties
	protected override string TargetFile => "database.txt";
}
