using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Random numbers and picks. I serves everyone; Get(seed) lends a pooled generator whose
    /// sequence is fixed by its seed (returned to the pool by Dispose). Upper bounds are exclusive
    /// for Next and inclusive for Select(min, max). A weighted pick draws below the total (the sum
    /// of the weights unless given) and gives -1 (or default) when the draw lands past them.
    /// </summary>
    public class RandomX : Pool<RandomX>
    {
        public static readonly RandomX I = new RandomX();

        private Random random;

        public RandomX()
        {
            this.random = new Random();
        }

        public RandomX(long seed)
        {
            this.SetSeed(seed);
        }

        public static RandomX Get(long seed)
        {
            RandomX randomX = Take(true);
            randomX.SetSeed(seed);
            return randomX;
        }

        public static long RandInt64()
        {
            return Random.Shared.NextInt64();
        }

        private long seed;

        public void SetSeed(long seed)
        {
            this.seed = seed;
            this.random = new Random((int) (seed ^ (seed >> 32)));
        }

        /// <summary>
        /// The seed the sequence was started from (0 for one made without a seed).
        /// </summary>
        public long GetSeed()
        {
            return this.seed;
        }

        public int Next(int max)
        {
            return this.random.Next(max);
        }

        public int Next(int min, int max)
        {
            return this.random.Next(min, max);
        }

        /// <summary>One of precision steps of max/precision below max.</summary>
        public float Next(float max, int precision)
        {
            return this.random.Next(precision) * max / precision;
        }

        /// <summary>One of precision steps of max/precision below max, in fixed point.</summary>
        public Fix64 Next(Fix64 max, int precision)
        {
            return max * this.random.Next(precision) / precision;
        }

        /// <summary>A fixed-point value from 0 up to max (exclusive).</summary>
        public Fix64 Next(Fix64 max)
        {
            return this.Next(Fix64.zero, max);
        }

        /// <summary>A fixed-point value from min up to max (exclusive).</summary>
        public Fix64 Next(Fix64 min, Fix64 max)
        {
            return Fix64.New(min.internal_value + this.random.NextInt64(max.internal_value - min.internal_value));
        }

        /// <summary>One of precision + 1 steps from min to max (both inclusive), in fixed point.</summary>
        public Fix64 Next(Fix64 min, Fix64 max, int precision)
        {
            return min + (max - min) * this.random.Next(precision + 1) / precision;
        }

        public bool True(int prop, int precision)
        {
            return this.random.Next(precision) < prop;
        }

        /// <summary>
        /// A chance given as a fraction (0.01 is one in a hundred), rolled at the precision.
        /// </summary>
        public bool True(float prop, int precision)
        {
            return this.random.Next(precision) < prop * precision;
        }

        /// <summary>
        /// As True(int, int): prop out of precision.
        /// </summary>
        public bool True(Fix64 prop, int precision)
        {
            return this.random.Next(precision) < prop;
        }

        public int Select(int min, int max)
        {
            return this.random.Next(min, max + 1);
        }

        public int Select(IList<int> weights, int total = -1)
        {
            int sum = 0;
            foreach (int weight in weights)
            {
                sum += Math.Max(0, weight);
            }

            int value = this.random.Next(total < 0 ? sum : total);
            for (int i = 0; i < weights.Count; i++)
            {
                value -= Math.Max(0, weights[i]);
                if (value < 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>The weight of an item from it and its index.</summary>
        public T Select<T>(IEnumerable<T> items, Func<T, int, int> weight)
        {
            List<T> list = new List<T>(items);
            List<int> weights = new List<int>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                weights.Add(weight(list[i], i));
            }

            int index = this.Select(weights);
            return index < 0 ? default : list[index];
        }

        public T Select<T>(IEnumerable<T> items, Func<T, int> weight)
        {
            return this.Select(items, (item, i) => weight(item));
        }

        /// <summary>A key by its weight.</summary>
        public T Select<T>(IDictionary<T, int> weights)
        {
            return this.Select(weights, (kv, i) => kv.Value).Key;
        }

        /// <summary>count weighted picks: index to times picked; null when nothing can be picked.</summary>
        public Dictionary<int, int> SelectMulti(IList<int> weights, int count)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            for (int i = 0; i < count; i++)
            {
                int index = this.Select(weights);
                if (index < 0)
                {
                    return null;
                }

                result[index] = result.TryGetValue(index, out int times) ? times + 1 : 1;
            }

            return result;
        }

        public T SelectItem<T>(IList<T> items)
        {
            return items.Count > 0 ? items[this.random.Next(items.Count)] : default;
        }

        /// <summary>count different items (all of them when there are fewer).</summary>
        public List<T> SelectItems<T>(IList<T> items, int count)
        {
            List<T> result = new List<T>();
            foreach (int index in this.SelectNFromM(items.Count, count))
            {
                result.Add(items[index]);
            }

            return result;
        }

        /// <summary>count picks that may repeat: item to times picked.</summary>
        public Dictionary<T, int> SelectItemsAsDict<T>(IList<T> items, int count)
        {
            Dictionary<T, int> result = new Dictionary<T, int>();
            for (int i = 0; i < count && items.Count > 0; i++)
            {
                T item = this.SelectItem(items);
                result[item] = result.TryGetValue(item, out int times) ? times + 1 : 1;
            }

            return result;
        }

        /// <summary>n different numbers of 0 to m - 1 (all of them when n is larger).</summary>
        public int[] SelectNFromM(int m, int n)
        {
            int[] all = new int[Math.Max(0, m)];
            for (int i = 0; i < all.Length; i++)
            {
                all[i] = i;
            }

            n = Math.Clamp(n, 0, all.Length);
            for (int i = 0; i < n; i++)
            {
                int j = this.random.Next(i, all.Length);
                (all[i], all[j]) = (all[j], all[i]);
            }

            return all[..n];
        }

        /// <summary>Over times tries, the whole part of prop each time and one more by its fraction.</summary>
        public int SelectTimes(float prop, int times)
        {
            int count = 0;
            for (int i = 0; i < times; i++)
            {
                count += (int) prop + (this.random.NextDouble() < prop - (int) prop ? 1 : 0);
            }

            return count;
        }

        public void Disorder<T>(IList<T> list)
        {
            this.Disorder(list, 0, list.Count);
        }

        /// <summary>Shuffles the items of the array, as the list form does.</summary>
        public void Disorder<T>(ArrayX<T> array)
        {
            int end = array.Length;
            for (int i = 0; i < end; i++)
            {
                int j = this.random.Next(i, end);
                (array[i], array[j]) = (array[j], array[i]);
            }
        }

        /// <summary>Shuffles the count items from start.</summary>
        public void Disorder<T>(IList<T> list, int start, int count)
        {
            int end = Math.Min(start + count, list.Count);
            for (int i = start; i < end; i++)
            {
                int j = this.random.Next(i, end);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
