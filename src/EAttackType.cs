/// <summary>
/// Distinguishes Direct attacks, the zero default, from Buffered attacks at one.
/// </summary>
public enum EAttackType
{
	Direct,
	Buffered
}
