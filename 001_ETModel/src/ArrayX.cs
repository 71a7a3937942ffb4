/*
 * Take hands out an instance, either one popped from the idle stack of its concrete type or a new
 * one, and gives it a fresh backing array. Add, Insert and the remove methods keep the used
 * entries in slots 0 to Count-1 and clear every freed slot. Dispose empties the instance and
 * pushes it back onto that idle stack. LongArray and IntArray reuse Take under their own types, so
 * each kind is pooled apart from the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A growable array of battle values, taken from a pool per concrete type and given back on
    /// Dispose (after which Array is null). Refresh drops the default entries (0, null) that callers
    /// write to mark removals, keeping the order of the rest.
    /// </summary>
    public class ArrayX<T> : IDisposable, IEnumerable<T>
    {
        /// <summary>
        /// Keyed by the concrete type, so a pooled LongArray is never handed out as a plain
        /// ArrayX&lt;long&gt;. The dictionary is static for each T and shared by every thread,
        /// which is why every access is locked.
        /// </summary>
        private static readonly Dictionary<Type, Stack<ArrayX<T>>> s_Idle = new Dictionary<Type, Stack<ArrayX<T>>>();

        private T[] m_Array;
        private int m_Count;
        /// <summary>
        /// When false, Dispose drops the instance instead of pooling it.
        /// </summary>
        private bool m_IsPool;

        public T[] Array => this.m_Array;

        public int Count => this.m_Count;

        public int Length => this.m_Count;

        public static ArrayX<T> Create(int capacity, bool isPool = true)
        {
            return Take(typeof (ArrayX<T>), capacity, isPool);
        }

        protected static ArrayX<T> Take(Type type, int capacity, bool isPool)
        {
            ArrayX<T> array = null;
            lock (s_Idle)
            {
                if (s_Idle.TryGetValue(type, out Stack<ArrayX<T>> idle) && idle.Count > 0)
                {
                    array = idle.Pop();
                }
            }

            // Activator needs a parameterless constructor on the concrete type.
            array ??= (ArrayX<T>) Activator.CreateInstance(type);
            // At least one slot, so the doubling in Add can always grow the array: capacity 0
            // gives 1 slot, which grows to 2 and then 4.
            array.m_Array = new T[Math.Max(capacity, 1)];
            array.m_Count = 0;
            array.m_IsPool = isPool;
            return array;
        }

        public T this[int index]
        {
            // Only the upper bound is checked here, because a negative index already throws
            // IndexOutOfRangeException from the array itself.
            get => index < this.m_Count ? this.m_Array[index] : throw new IndexOutOfRangeException();
            set
            {
                if (index >= this.m_Count)
                {
                    throw new IndexOutOfRangeException();
                }

                this.m_Array[index] = value;
            }
        }

        public void Add(T value)
        {
            if (this.m_Count == this.m_Array.Length)
            {
                // Doubling: with 4 slots filled, the fifth Add resizes the array to 8.
                System.Array.Resize(ref this.m_Array, this.m_Count * 2);
            }

            this.m_Array[this.m_Count++] = value;
        }

        /// <summary>
        /// With distinct, values already here are left out.
        /// </summary>
        public void AddRange(ArrayX<T> values, bool distinct = false)
        {
            if (values == null)
            {
                return;
            }

            for (int i = 0; i < values.m_Count; i++)
            {
                // The check also sees values added earlier in this loop, so duplicates inside
                // values are dropped as well.
                if (!distinct || !this.Contains(values.m_Array[i]))
                {
                    this.Add(values.m_Array[i]);
                }
            }
        }

        public int IndexOf(T value)
        {
            // The search covers only the used slots.
            return System.Array.IndexOf(this.m_Array, value, 0, this.m_Count);
        }

        public bool Contains(T value)
        {
            return this.IndexOf(value) >= 0;
        }

        public bool Remove(T value)
        {
            int index = this.IndexOf(value);
            if (index < 0)
            {
                return false;
            }

            this.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Puts value at index, moving the ones from there on back by one.
        /// </summary>
        public void Insert(int index, T value)
        {
            if (index > this.m_Count)
            {
                throw new IndexOutOfRangeException();
            }

            if (this.m_Count == this.m_Array.Length)
            {
                System.Array.Resize(ref this.m_Array, System.Math.Max(1, this.m_Count * 2));
            }

            // With [a,b,c], Insert(1,x) shifts b and c to slots 2 and 3, which gives [a,x,b,c]. An
            // index equal to Count simply appends.
            System.Array.Copy(this.m_Array, index, this.m_Array, index + 1, this.m_Count - index);
            this.m_Array[index] = value;
            this.m_Count++;
        }

        public void RemoveAt(int index)
        {
            if (index >= this.m_Count)
            {
                throw new IndexOutOfRangeException();
            }

            this.m_Count--;
            System.Array.Copy(this.m_Array, index + 1, this.m_Array, index, this.m_Count - index);
            // The vacated last slot is reset so that neither the pool nor the array keeps the
            // removed reference.
            this.m_Array[this.m_Count] = default;
        }

        public void Clear()
        {
            System.Array.Clear(this.m_Array, 0, this.m_Count);
            this.m_Count = 0;
        }

        /// <summary>
        /// Drops the default entries.
        /// </summary>
        public void Refresh()
        {
            this.Filter(value => !EqualityComparer<T>.Default.Equals(value, default));
        }

        /// <summary>
        /// Keeps only the entries the predicate accepts.
        /// </summary>
        public void Filter(Func<T, bool> keep)
        {
            int count = 0;
            for (int i = 0; i < this.m_Count; i++)
            {
                if (keep(this.m_Array[i]))
                {
                    // This is an in-place stable compaction: [3,0,5,0] with Refresh becomes [3,5]
                    // with a count of 2, and slots 2 and 3 are cleared.
                    this.m_Array[count++] = this.m_Array[i];
                }
            }

            System.Array.Clear(this.m_Array, count, this.m_Count - count);
            this.m_Count = count;
        }

        /// <summary>
        /// A new array of the same kind with the same entries.
        /// </summary>
        public ArrayX<T> Copy()
        {
            // GetType keeps the copy the same subclass, with capacity equal to Count (at least 1)
            // and the same pool flag.
            ArrayX<T> copy = Take(this.GetType(), this.m_Count, this.m_IsPool);
            System.Array.Copy(this.m_Array, copy.m_Array, this.m_Count);
            copy.m_Count = this.m_Count;
            return copy;
        }

        public void Dispose()
        {
            // A null array means the instance was already disposed, so a second Dispose does
            // nothing and can't push it twice.
            if (this.m_Array == null)
            {
                return;
            }

            this.m_Array = null;
            this.m_Count = 0;
            if (!this.m_IsPool)
            {
                return;
            }

            lock (s_Idle)
            {
                if (!s_Idle.TryGetValue(this.GetType(), out Stack<ArrayX<T>> idle))
                {
                    idle = new Stack<ArrayX<T>>();
                    s_Idle.Add(this.GetType(), idle);
                }

                // Once the stack holds Pools.PoolSize instances, extra ones are left to the
                // garbage collector.
                if (idle.Count < Pools.PoolSize)
                {
                    idle.Push(this);
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < this.m_Count; i++)
            {
                yield return this.m_Array[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// Unit ids and the like; a debug array is never pooled, so a stale reference can't see a
    /// reused one.
    /// </summary>
    public class LongArray : ArrayX<long>
    {
        public static LongArray Create(int capacity = 4, bool isDebug = false)
        {
            // A debug array is never pooled, whatever its capacity.
            return (LongArray) Take(typeof (LongArray), capacity, !isDebug);
        }

        public new LongArray Copy()
        {
            // The cast holds because the base Copy takes its type from GetType.
            return (LongArray) base.Copy();
        }
    }

    public class IntArray : ArrayX<int>
    {
        public static IntArray Create(int capacity, bool isPool = true, bool isDebug = false)
        {
            // The array is pooled only when isPool is true and isDebug is false.
            return (IntArray) Take(typeof (IntArray), capacity, isPool && !isDebug);
        }
    }
}
