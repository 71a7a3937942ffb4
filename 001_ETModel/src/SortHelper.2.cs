using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Sort keys packed in a ulong: a field of count bits from bit start holds a value (clamped to
    /// the field), or its complement where reverse is set, so that an ascending sort of the keys
    /// puts the larger values first; a flag sets one bit. And the floor of a value in a sorted list.
    /// </summary>
    public static partial class SortHelper
    {
        /// <summary>
        /// The index of the last item of an ascending list not above value; -1 when all are.
        /// </summary>
        public static int FloorIndex(IList<int> list, int value)
        {
            int low = 0, high = list.Count - 1, found = -1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (list[mid] <= value)
                {
                    found = mid;
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return found;
        }

        /// <summary>
        /// Also gives the new value back.
        /// </summary>
        public static ulong SetSortValueBits(this ref ulong self, int start, int count, long value, bool reverse = false)
        {
            if (count <= 0 || start < 0 || start >= 64)
            {
                return self;
            }
            if (count > 64 - start)
            {
                count = 64 - start;
            }
            ulong mask = count == 64 ? ulong.MaxValue : (1UL << count) - 1;
            ulong field = value <= 0 ? 0 : (ulong)value > mask ? mask : (ulong)value;
            if (reverse)
            {
                field = mask - field;
            }
            self = (self & ~(mask << start)) | (field << start);
            return self;
        }

        public static void SetSortValueBits(this ref ulong self, int bit, bool flag)
        {
            if (flag)
            {
                self |= 1UL << bit;
            }
            else
            {
                self &= ~(1UL << bit);
            }
        }
    }
}
