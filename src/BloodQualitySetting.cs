/// <summary>
/// Orders four blood quality levels from Off at zero up to High.
/// </summary>
public enum BloodQualitySetting
{
	Off,
	Low,
	Medium,
	High
}
