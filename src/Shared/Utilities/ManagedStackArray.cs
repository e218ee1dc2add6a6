using System;

/// <summary>
/// A list that lives in a stack array: up to MaxLength values, kept in order. The default value
/// is an empty list.
/// </summary>
public struct ManagedStackArray<TArray, T> where TArray : struct, IStackArray<T>
{
	private TArray m_Array;

	private int m_Length;

	public int Length { get { return m_Length; } }

	public int MaxLength { get { return m_Array.Length; } }

	public T this[int index]
	{
		get
		{
			if (index < 0 || index >= m_Length)
			{
				throw new IndexOutOfRangeException();
			}
			return m_Array[index];
		}
	}

	/// <summary>
	/// Throws once the list holds MaxLength values.
	/// </summary>
	public void Add(T value)
	{
		m_Array[m_Length] = value;
		m_Length++;
	}

	/// <summary>
	/// The values after index move down one place.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (index < 0 || index >= m_Length)
		{
			throw new IndexOutOfRangeException();
		}
		for (int i = index; i < m_Length - 1; i++)
		{
			m_Array[i] = m_Array[i + 1];
		}
		m_Length--;
		m_Array[m_Length] = default(T);
	}
}
