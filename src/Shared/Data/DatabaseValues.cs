using System;
using UnityEngine;

/// <summary>
/// A table of tuning values, one per level. A level past the end reads the last value, so
/// values[100] means "the highest level"; an empty table reads the type's default.
/// </summary>
[Serializable]
public class DatabaseValues<TValue>
{
    [SerializeField]
    private TValue[] values = new TValue[0];

    public int Length { get { return values == null ? 0 : values.Length; } }

    public TValue this[int level]
    {
        get
        {
            if (Length == 0)
            {
                return default(TValue);
            }
            return values[Mathf.Clamp(level, 0, values.Length - 1)];
        }
    }
}

[Serializable] public class DatabaseValuesFloat : DatabaseValues<float> { }
[Serializable] public class DatabaseValuesInt : DatabaseValues<int> { }
[Serializable] public class DatabaseValuesBool : DatabaseValues<bool> { }
[Serializable] public class DatabaseValuesColour : DatabaseValues<Color> { }
[Serializable] public class DatabaseValuesColourNew : DatabaseValues<Color> { }

/// <summary>
/// A minimum and a maximum read from the database.
/// </summary>
[Serializable]
public class RangeDatabase
{
    [SerializeField]
    private DatabaseValueFloat minimum;

    [SerializeField]
    private DatabaseValueFloat maximum;

    public float min { get { return minimum; } }
    public float max { get { return maximum; } }
}
