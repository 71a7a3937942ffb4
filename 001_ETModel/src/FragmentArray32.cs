/*
 * Packs small unsigned fields of length bits into ints, lowest bits first, filling each word
 * before the next. Get and Set ignore indexes outside Count. Set writes straight into the caller's
 * array.
 */
namespace ETModel
{
    /// <summary>
    /// The FragmentValue32 layout over an int[] from offset on: fragments of length bits, 32 / length
    /// to an int. Reads and writes go straight to the array.
    /// </summary>
    public struct FragmentArray32
    {
        private readonly int[] m_Array;
        private readonly int m_Offset;
        private readonly int m_Length;
        private readonly int m_PerWord;
        private readonly uint m_Mask;

        public FragmentArray32(int[] array, int length) : this(array, 0, length)
        {
        }

        public FragmentArray32(int[] array, int offset, int length)
        {
            this.m_Array = array;
            this.m_Offset = offset;
            this.m_Length = length;
            this.m_PerWord = 32 / length;
            // The branch is needed because C# masks a 32-bit shift count to five bits, so 1u << 32
            // is 1 and the mask would become 0.
            this.m_Mask = length >= 32 ? uint.MaxValue : (1u << length) - 1;
        }

        /// <summary>
        /// The words run from offset to the end of the array. A null array gives 0 words, so Count
        /// is 0 and Get returns 0.
        /// </summary>
        public int WordCount => this.m_Array == null ? 0 : this.m_Array.Length - this.m_Offset;

        public int Count => this.WordCount * this.m_PerWord;

        public int GetWord(int word)
        {
            return this.m_Array[this.m_Offset + word];
        }

        public int Get(int index)
        {
            if (index < 0 || index >= this.Count)
            {
                return 0;
            }

            // For example, with length 4 there are 8 fields per word, so index 9 is in word 1 at
            // shift 4. The uint cast stops the shift from copying the sign bit down.
            return (int) (((uint) this.GetWord(index / this.m_PerWord) >> (index % this.m_PerWord * this.m_Length)) & this.m_Mask);
        }

        public void Set(int index, int value)
        {
            if (index < 0 || index >= this.Count)
            {
                return;
            }

            int word = this.m_Offset + index / this.m_PerWord;
            int shift = index % this.m_PerWord * this.m_Length;
            uint old = (uint) this.m_Array[word];
            // The field's old bits are cleared first. The value is masked so it cannot spill into
            // its neighbours: with length 4, a value of 17 stores 1.
            this.m_Array[word] = (int) ((old & ~(this.m_Mask << shift)) | (((uint) value & this.m_Mask) << shift));
        }

        public int GetNonZeroCount()
        {
            int count = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this.Get(i) != 0)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Writes this array's fragments into the target, as many as both hold.
        /// </summary>
        public void CopyTo(ref FragmentArray32 target)
        {
            int count = System.Math.Min(this.Count, target.Count);
            for (int i = 0; i < count; i++)
            {
                target.Set(i, this.Get(i));
            }
        }
    }
}
