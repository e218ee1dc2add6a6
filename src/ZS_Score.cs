using System;
using UnityEngine;

/// <summary>
/// Score stored as a float; unlike cash it has no validity check or comparison operators.
/// </summary>
[Serializable]
public struct ZS_Score
{
    [SerializeField]
    private float value;
    
    /// <summary>
    /// To allow for validation checks, we only give out a copy of the value.
    /// This allows us to create a max value using the Int.MaxValue, which means that would generate a huge negative number
    /// </summary>
    public float Value => value;

    public ZS_Score(float init)
    {
        value = init;
    }

    ////Operators
    public static ZS_Score operator +(ZS_Score lhs, ZS_Score rhs) => new ZS_Score(lhs.value + rhs.value);
    /// <summary>
    /// Results are not clamped, so a score can go negative.
    /// </summary>
    public static ZS_Score operator -(ZS_Score lhs, ZS_Score rhs) => new ZS_Score(lhs.value - rhs.value);
    public static ZS_Score operator *(ZS_Score lhs, float rhs) => new ZS_Score(lhs.value * rhs);

    /// <summary>
    /// Both implicit conversions let plain floats be used as scores and scores as floats.
    /// </summary>
    public static implicit operator ZS_Score(float v) => new ZS_Score(v);
    public static implicit operator float(ZS_Score v) => v.value;
}
