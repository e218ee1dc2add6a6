using System;
using UnityEngine;

/// <summary>
/// Cash stored as a float, with arithmetic and comparison operators so it can be used like a
/// number.
/// </summary>
[Serializable]
public struct ZS_ResourceCash
{
    [SerializeField]
    private float value;

    /// <summary>
    /// To allow for validation checks, we only give out a copy of the value.
    /// This allows us to create a max value using the Int.MaxValue, which means that would generate a huge negative number
    /// </summary>
    public float Value => value;

    public ZS_ResourceCash(float v)
    {
        value = v;
    }

    public bool IsValid()
    {
        // Zero counts as valid; any negative amount, such as one produced by subtraction, does
        // not.
        return Value >= 0;
    }
    
    public static ZS_ResourceCash operator +(ZS_ResourceCash lhs, ZS_ResourceCash rhs)
    {
        return new ZS_ResourceCash(lhs.value + rhs.value);
    }

    public static ZS_ResourceCash operator -(ZS_ResourceCash lhs, ZS_ResourceCash rhs)
    {
        // No clamping is done, so spending more than the balance gives a negative, invalid value.
        return new ZS_ResourceCash(lhs.value - rhs.value);
    }
    
    public static ZS_ResourceCash operator *(ZS_ResourceCash lhs, float rhs)
    {
        return new ZS_ResourceCash(lhs.value * rhs);
    }
    
    //Comparison
    public static bool operator <(ZS_ResourceCash lhs, ZS_ResourceCash rhs) => lhs.value < rhs.value;
    public static bool operator >(ZS_ResourceCash lhs, ZS_ResourceCash rhs) => lhs.value > rhs.value;
    public static bool operator <=(ZS_ResourceCash lhs, ZS_ResourceCash rhs) => lhs.value <= rhs.value;
    public static bool operator >=(ZS_ResourceCash lhs, ZS_ResourceCash rhs) => lhs.value >= rhs.value;

    /// <summary>
    /// The implicit conversions both ways let float literals and float maths mix freely with cash.
    /// </summary>
    public static implicit operator ZS_ResourceCash(float v) => new ZS_ResourceCash(v);
    public static implicit operator float(ZS_ResourceCash c) => c.value;

    /// <summary>
    /// Prints 12.5 as "$12.5", with no fixed decimal places.
    /// </summary>
    public override string ToString() => $"${Value}";
}
