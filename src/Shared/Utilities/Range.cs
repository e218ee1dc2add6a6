using System;

/// <summary>
/// A minimum and a maximum, set in the inspector; read as range.min and range.max.
/// </summary>
[Serializable]
public struct Range
{
	public float min;
	public float max;

	public Range(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}

/// <summary>
/// The whole-number form of Range.
/// </summary>
[Serializable]
public struct RangeInt
{
	public int min;
	public int max;

	public RangeInt(int min, int max)
	{
		this.min = min;
		this.max = max;
	}
}
