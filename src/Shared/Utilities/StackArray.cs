/*
 * Each struct keeps its values in separate fields, and its indexer maps an index to a field with a
 * switch, throwing IndexOutOfRangeException (hence System) for anything outside 0 to Length - 1.
 * Being structs, they are copied on assignment. Using one through IStackArray<T> boxes it, so
 * writes through the interface change the boxed copy, not the original variable.
 */
using System;

/// <summary>
/// A fixed number of values held inside a struct, so a local or a field needs no array on the
/// heap. StackArray_3 to StackArray_12 hold 3 to 12 values.
/// </summary>
public interface IStackArray<T>
{
	/// <summary>
	/// The implementations here neither wrap nor clamp: an index outside 0 to Length - 1 throws
	/// from both accessors.
	/// </summary>
	T this[int index] { get; set; }

	/// <summary>
	/// Length is fixed per type and is not a count of values set; a default struct reports its full
	/// length, with default(T) in every slot.
	/// </summary>
	int Length { get; }
}

public struct StackArray_3<T> : IStackArray<T>
{
	/// <summary>
	/// Each slot is its own field, so a StackArray_3&lt;int&gt; carries its three ints inline
	/// wherever the struct lives.
	/// </summary>
	private T m_0;
	private T m_1;
	private T m_2;

	/// <summary>
	/// A struct constructor must assign every field, so this one takes exactly three values.
	/// </summary>
	public StackArray_3(T value0, T value1, T value2)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
	}

	public int Length { get { return 3; } }

	public T this[int index]
	{
		get
		{
			// Fields can't be indexed, hence the switch: index 2 reads m_2, while 3 or -1 throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// This sets the field of this variable only; a copy made earlier by assignment keeps
			// its old value.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// When T is a reference type the fields hold references, so copying the struct shares the objects
/// they point to.
/// </summary>
public struct StackArray_4<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;

	/// <summary>
	/// Arguments fill the slots in order: value0 goes to index 0 and value3 to index 3.
	/// </summary>
	public StackArray_4(T value0, T value1, T value2, T value3)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
	}

	public int Length { get { return 4; } }

	public T this[int index]
	{
		get
		{
			// Index 3 is the last valid one, so a loop up to Length visits m_0 to m_3.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Writing index 4 throws and changes nothing.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Five slots; new StackArray_5&lt;int&gt;() gives Length 5 and five zeros.
/// </summary>
public struct StackArray_5<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;

	public StackArray_5(T value0, T value1, T value2, T value3, T value4)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
	}

	public int Length { get { return 5; } }

	public T this[int index]
	{
		get
		{
			// Index 4 returns m_4; anything higher throws rather than reading another slot.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Each case writes one field, so setting index 0 leaves m_1 to m_4 untouched.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Six slots; as a field of a class, the struct lives inside that object rather than in a separate
/// array.
/// </summary>
public struct StackArray_6<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;

	/// <summary>
	/// All six arguments are required, since there is no shorter constructor;
	/// default(StackArray_6&lt;T&gt;) gives all slots at default(T).
	/// </summary>
	public StackArray_6(T value0, T value1, T value2, T value3, T value4, T value5)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
	}

	public int Length { get { return 6; } }

	public T this[int index]
	{
		get
		{
			// Index 5 is the last that reads a field; 6 throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Index 5 writes m_5; a negative index throws just like one that is too large.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Seven slots; when the struct is passed by value to a method, all seven are copied, so changes
/// made there stay there unless it is passed by ref.
/// </summary>
public struct StackArray_7<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;

	/// <summary>
	/// value k lands in m_k; for example, value6 goes to m_6, which index 6 reads back.
	/// </summary>
	public StackArray_7(T value0, T value1, T value2, T value3, T value4, T value5, T value6)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
	}

	public int Length { get { return 7; } }

	public T this[int index]
	{
		get
		{
			// Seven cases; index 7, one past the end, throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Writing through index 6 changes only the last slot.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Eight slots; a StackArray_8&lt;double&gt; carries 64 bytes of values inline.
/// </summary>
public struct StackArray_8<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;
	private T m_7;

	/// <summary>
	/// All eight values are required, in order, with value0 first.
	/// </summary>
	public StackArray_8(T value0, T value1, T value2, T value3, T value4, T value5, T value6, T value7)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
		m_7 = value7;
	}

	public int Length { get { return 8; } }

	public T this[int index]
	{
		get
		{
			// Index 7 reads m_7; Length 8 bounds the valid range.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				case 7: return m_7;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// An out-of-range write throws before any field changes.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				case 7: m_7 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Nine slots; the switch grows by one case for each slot.
/// </summary>
public struct StackArray_9<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;
	private T m_7;
	private T m_8;

	/// <summary>
	/// value8 becomes index 8, the last slot.
	/// </summary>
	public StackArray_9(T value0, T value1, T value2, T value3, T value4, T value5, T value6, T value7, T value8)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
		m_7 = value7;
		m_8 = value8;
	}

	public int Length { get { return 9; } }

	public T this[int index]
	{
		get
		{
			// Index 8 is the last to return a field; 9 throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				case 7: return m_7;
				case 8: return m_8;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Setting index 8 writes m_8 only.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				case 7: m_7 = value; break;
				case 8: m_8 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Ten slots, indexed 0 to 9.
/// </summary>
public struct StackArray_10<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;
	private T m_7;
	private T m_8;
	private T m_9;

	public StackArray_10(T value0, T value1, T value2, T value3, T value4, T value5, T value6, T value7, T value8, T value9)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
		m_7 = value7;
		m_8 = value8;
		m_9 = value9;
	}

	public int Length { get { return 10; } }

	public T this[int index]
	{
		get
		{
			// Index 9 reads m_9; 10 equals Length and throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				case 7: return m_7;
				case 8: return m_8;
				case 9: return m_9;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Each case writes one field; index 10 throws.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				case 7: m_7 = value; break;
				case 8: m_8 = value; break;
				case 9: m_9 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Eleven slots; default(StackArray_11&lt;T&gt;) holds default(T) in each one.
/// </summary>
public struct StackArray_11<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;
	private T m_7;
	private T m_8;
	private T m_9;
	private T m_10;

	public StackArray_11(T value0, T value1, T value2, T value3, T value4, T value5, T value6, T value7, T value8, T value9, T value10)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
		m_7 = value7;
		m_8 = value8;
		m_9 = value9;
		m_10 = value10;
	}

	public int Length { get { return 11; } }

	public T this[int index]
	{
		get
		{
			// Index 10 reads m_10, the last slot; 11 throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				case 7: return m_7;
				case 8: return m_8;
				case 9: return m_9;
				case 10: return m_10;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Setting index 10 changes only m_10.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				case 7: m_7 = value; break;
				case 8: m_8 = value; break;
				case 9: m_9 = value; break;
				case 10: m_10 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}

/// <summary>
/// Twelve slots, the largest size here; a StackArray_12&lt;int&gt; carries 48 bytes of values.
/// </summary>
public struct StackArray_12<T> : IStackArray<T>
{
	private T m_0;
	private T m_1;
	private T m_2;
	private T m_3;
	private T m_4;
	private T m_5;
	private T m_6;
	private T m_7;
	private T m_8;
	private T m_9;
	private T m_10;
	private T m_11;

	/// <summary>
	/// Twelve values, value0 to value11, are stored at indexes 0 to 11.
	/// </summary>
	public StackArray_12(T value0, T value1, T value2, T value3, T value4, T value5, T value6, T value7, T value8, T value9, T value10, T value11)
	{
		m_0 = value0;
		m_1 = value1;
		m_2 = value2;
		m_3 = value3;
		m_4 = value4;
		m_5 = value5;
		m_6 = value6;
		m_7 = value7;
		m_8 = value8;
		m_9 = value9;
		m_10 = value10;
		m_11 = value11;
	}

	public int Length { get { return 12; } }

	public T this[int index]
	{
		get
		{
			// Index 11 reads m_11; 12 equals Length and throws.
			switch (index)
			{
				case 0: return m_0;
				case 1: return m_1;
				case 2: return m_2;
				case 3: return m_3;
				case 4: return m_4;
				case 5: return m_5;
				case 6: return m_6;
				case 7: return m_7;
				case 8: return m_8;
				case 9: return m_9;
				case 10: return m_10;
				case 11: return m_11;
				default: throw new IndexOutOfRangeException();
			}
		}
		set
		{
			// Index 11 is the last writable slot; any value outside 0 to 11 throws.
			switch (index)
			{
				case 0: m_0 = value; break;
				case 1: m_1 = value; break;
				case 2: m_2 = value; break;
				case 3: m_3 = value; break;
				case 4: m_4 = value; break;
				case 5: m_5 = value; break;
				case 6: m_6 = value; break;
				case 7: m_7 = value; break;
				case 8: m_8 = value; break;
				case 9: m_9 = value; break;
				case 10: m_10 = value; break;
				case 11: m_11 = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}
}
