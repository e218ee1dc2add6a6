/// <summary>
/// Two lighting modes, with Default at zero and Flat at one.
/// </summary>
public enum ELightMode
{
	Default,
	Flat
}
