using UnityEngine;
using System;

/// <summary>
/// A coordinate for buildings that uses ints for X and Y.
/// <para>This is useful for using as a dictionary index and for serialisation</para>
/// </summary>
[Serializable]
public struct ZS_BuildingCoordinate : IEquatable<ZS_BuildingCoordinate>
{
    public int x;
    public int y;

    public ZS_BuildingCoordinate(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public ZS_BuildingCoordinate(float _x, float _y)
    {
        // Float input is rounded to the nearest cell, and Unity's RoundToInt sends exact halves to
        // the even integer, so 2.5 gives 2 and 3.5 gives 4.
        x = Mathf.RoundToInt(_x);
        y = Mathf.RoundToInt(_y);
    }

    public static ZS_BuildingCoordinate operator +(ZS_BuildingCoordinate lhs, ZS_BuildingCoordinate rhs)
    {
        return new ZS_BuildingCoordinate(lhs.x + rhs.x, lhs.y + rhs.y);
    }

    public override string ToString()
    {
        return string.Format("ZS_BuildingCoordinate[{0}, {1}]", x, y);
    }


    // These functions make dictionary lookups work for structs
    bool IEquatable<ZS_BuildingCoordinate>.Equals(ZS_BuildingCoordinate other)
    {
        return x == other.x
            && y == other.y;
    }

    /// <summary>
    /// Equal coordinates must give equal hashes. Starting at 17 and multiplying by 23 keeps (1,2)
    /// and (2,1) on different hashes.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        // The multiply may overflow on large coordinates; unchecked lets it wrap rather than
        // throw.
        unchecked
        {
            hash = hash * 23 + x.GetHashCode();
            hash = hash * 23 + y.GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// The struct has no public Equals(object) override, so only these operators and the IEquatable
    /// lookup compare the fields.
    /// </summary>
    public static bool operator ==(ZS_BuildingCoordinate lhs, ZS_BuildingCoordinate rhs)
    {
        return lhs.x == rhs.x && lhs.y == rhs.y;
    }

    public static bool operator !=(ZS_BuildingCoordinate lhs, ZS_BuildingCoordinate rhs)
    {
        return lhs.x != rhs.x || lhs.y != rhs.y;
    }
}
