/*
 * Provides a serializable array of elements meant to be indexed by an enum, where each element
 * records its enum value and name for read-only display. The array reads a slot by enum or by int,
 * and foreach works on it through GetEnumerator.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ZS_IndexedEnumArrayElement<E> where E : struct, IConvertible
{
    [ReadOnly]
    public E enumVal;
    [ReadOnly]
    public string stringE;

    virtual internal bool Validate()
    {
        return false;
    }
}

[Serializable]
public class ZS_IndexedEnumArray<E, T> where E : struct, IConvertible where T : ZS_IndexedEnumArrayElement<E>, new()
{
    public T[] list;
    public int Length
    {
        get
        {
            if (list != null)
            {
                return list.Length;
            }
            return 0;
        }
    }

    public T this[E key]
    {
        get
        {
            // Boxing and then unboxing to int assumes the enum's underlying type is int; any other
            // underlying type throws InvalidCastException. The enum's numeric value is used
            // directly as the index, so slot order must follow the enum values.
            return this[(int)(object)key];
        }
    }

    public T this[int key]
    {
        get
        {
            return list[key];
        }
    }
    
    /// <summary>
    /// Yields slots in index order; with a null list, Length is 0 and nothing is yielded.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < Length; ++i)
            yield return this[i];
    }

    public bool Validate()
    {
        return false;
    }
}
