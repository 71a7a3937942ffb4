/*
 * Rents arrays of at least a given length from the shared ArrayPool and gives them back there,
 * through one static instance per element type; Resize grows the caller's array through its ref
 * parameter.
 */
using System;
using System.Buffers;

namespace ETModel
{
    /// <summary>
    /// Arrays rented by minimum length, on the shared ArrayPool; Resize keeps the contents.
    /// </summary>
    public sealed class CustomArrayPool<T>
    {
        public static CustomArrayPool<T> Instance { get; } = new CustomArrayPool<T>();

        public T[] Rent(int minLength)
        {
            return ArrayPool<T>.Shared.Rent(minLength);
        }

        public void Resize(ref T[] array, int length)
        {
            if (array != null && array.Length >= length)
            {
                return;
            }

            // The rented array may be longer than length; the old contents fill its start, and the
            // old array then goes back to the pool cleared.
            T[] bigger = this.Rent(length);
            if (array != null)
            {
                Array.Copy(array, bigger, array.Length);
                this.Return(array, true);
            }

            array = bigger;
        }

        public void Return(T[] array, bool clearArray)
        {
            if (array != null)
            {
                ArrayPool<T>.Shared.Return(array, clearArray);
            }
        }
    }
}
