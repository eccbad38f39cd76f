// Stand-in for Unity.Collections' NativeArray<T> and Allocator: a managed array, freed on Dispose.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        TempJob = 3
    }

    public enum NativeArrayOptions
    {
        ClearMemory = 1
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        internal T[] m_Array;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Array = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            m_Array = (T[])array.Clone();
        }

        public T[] ToArray()
        {
            return (T[])m_Array.Clone();
        }

        public void Dispose()
        {
            m_Array = null;
        }
    }
}
