/// <summary>
/// Three draw distance levels, valued zero to two: Low, Medium, High.
/// </summary>
public enum DrawDistanceSetting
{
	Low,
	Medium,
	High
}
