using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Small integer and geometry helpers of the battle.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// 10 to the power n (n from 0 to 9).
        /// </summary>
        public static int Pow(int n)
        {
            int result = 1;
            for (int i = 0; i < n; i++)
            {
                result *= 10;
            }
            return result;
        }

        /// <summary>
        /// 2 to the power n: the bit of flag n.
        /// </summary>
        public static int Pow2(int n)
        {
            return 1 << n;
        }

        /// <summary>
        /// A non-negative long shortened for a sort field of 25 bits, keeping its order: below 2^20
        /// it is itself; above, the number of low bits dropped (from bit 20 up) and the 20 bits left.
        /// Negative values give 0.
        /// </summary>
        public static long ShortLong(long value)
        {
            if (value <= 0) return 0;
            int shift = 0;
            while ((value >> shift) >= (1L << 20))
            {
                shift++;
            }
            return ((long)shift << 20) | (value >> shift);
        }

        /// <summary>
        /// The long as an int, held to the int range.
        /// </summary>
        public static int Long2Int(long value)
        {
            if (value > int.MaxValue) return int.MaxValue;
            if (value < int.MinValue) return int.MinValue;
            return (int)value;
        }

        /// <summary>
        /// Whether two rectangles, each given by its lower-left and upper-right corners, share any
        /// point (touching edges count).
        /// </summary>
        public static bool IsOverlapping(Fix64 left1, Fix64 bottom1, Fix64 right1, Fix64 top1, Fix64 left2, Fix64 bottom2, Fix64 right2, Fix64 top2)
        {
            return left1 <= right2 && left2 <= right1 && bottom1 <= top2 && bottom2 <= top1;
        }

        /// <summary>
        /// Counters packed one decimal digit each in an int: digit No (from 1, the ones digit) is
        /// counter No. One digit per counter and No from 1 are guessed from the callers.
        /// </summary>
        public static int GetNumByNo(int value, int no)
        {
            return value / Pow(no - 1) % 10;
        }

        public static int SetNumByNo(int value, int no, int num)
        {
            int unit = Pow(no - 1);
            return value - GetNumByNo(value, no) * unit + num * unit;
        }
    }
}
