/*
 * Makes the download path depend on the running version, for example "1.2.3_database.txt" for
 * version 1.2.3 and file database.txt.
 */
using UnityEngine;

public abstract class ZS_DynamicContentVersioned : ZS_DynamicContentComponent
{
	// Properties
	sealed protected override string TargetURL => Application.version + "_" + TargetFile;
	protected abstract string TargetFile { get; }
}
