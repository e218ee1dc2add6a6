// Stand-in for the engine's Unity.Collections.NativeArray<T>: an array of values read by index.
namespace Unity.Collections
{
	public struct NativeArray<T> where T : struct
	{
		T[] m_Buffer;

		public T this[int index]
		{
			get { return m_Buffer[index]; }
		}
	}
}
