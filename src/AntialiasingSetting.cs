/// <summary>
/// Lists four antialiasing options, with Disabled as the zero default value.
/// </summary>
public enum AntialiasingSetting
{
	Disabled,
	x2,
	x4,
	x8
}
