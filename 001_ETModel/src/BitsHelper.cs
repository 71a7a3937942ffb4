namespace ETModel
{
    /// <summary>
    /// Flags and small fields packed in an int or a long: bit index 0 is the lowest.
    /// </summary>
    public static class BitsHelper
    {
        public static bool CheckBit(this int bits, int index)
        {
            return (bits & (1 << index)) != 0;
        }

        public static bool CheckBit(this long bits, int index)
        {
            return (bits & (1L << index)) != 0;
        }

        public static void SetBit(this ref int bits, int index, bool flag = true)
        {
            bits = flag ? bits | (1 << index) : bits & ~(1 << index);
        }

        public static void SetBit(this ref long bits, int index, bool flag = true)
        {
            bits = flag ? bits | (1L << index) : bits & ~(1L << index);
        }

        /// <summary>
        /// How many bits are set.
        /// </summary>
        public static int GetBitsCount(this int bits)
        {
            return System.Numerics.BitOperations.PopCount((uint)bits);
        }

        /// <summary>
        /// The field of length bits starting at bit start.
        /// </summary>
        public static int GetBitsValue(this int bits, int start, int length)
        {
            return (int)(((uint)bits >> start) & ((1u << length) - 1));
        }

        /// <summary>
        /// bits with its field of length bits starting at bit start set to value (cut to the field).
        /// </summary>
        public static int SetBitsValue(this int bits, int start, int length, int value)
        {
            uint mask = ((1u << length) - 1) << start;
            return (int)(((uint)bits & ~mask) | (((uint)value << start) & mask));
        }
    }
}
