namespace ETModel
{
    /// <summary>
    /// Counters of length bits by index, packed into long words (see PackedValue); a count is kept
    /// between 0 and the largest the bits hold.
    /// </summary>
    public class FragmentValue : PackedValue
    {
        public FragmentValue(string encode, int length) : base(encode, length, 64)
        {
        }

        protected FragmentValue(string encode, int length, int wordBits) : base(encode, length, wordBits)
        {
        }

        public int Get(DDirtyObject holder, int index)
        {
            return (int) this.GetBits(holder, index);
        }

        /// <summary>
        /// Reads a copy of the holder's data (a team's snapshot for the battle).
        /// </summary>
        public int Get(DData data, int index)
        {
            return this.Get(new DDirtyObject(null, data, false), index);
        }

        public void Set(DDirtyObject holder, int index, int value)
        {
            this.SetBits(holder, index, System.Math.Clamp(value, 0, this.MaxValue));
        }

        /// <summary>
        /// Gives the count after adding.
        /// </summary>
        public int Add(DDirtyObject holder, int index, int value = 1)
        {
            this.Set(holder, index, (int) System.Math.Min(this.Get(holder, index) + (long) value, int.MaxValue));
            return this.Get(holder, index);
        }

        public int Sub(DDirtyObject holder, int index, int value = 1)
        {
            this.Set(holder, index, this.Get(holder, index) - value);
            return this.Get(holder, index);
        }

        /// <summary>
        /// Sets the counters 0 to maxNo back to 0.
        /// </summary>
        public void Reset(DDirtyObject holder, int maxNo)
        {
            for (int i = 0; i <= maxNo; i++)
            {
                this.SetBits(holder, i, 0);
            }
        }

        /// <summary>
        /// The counters 0 to max as stored (their words), to send with a team's data.
        /// </summary>
        public DData Dump(DDirtyObject holder, int max)
        {
            return this.Dump(holder, max, null);
        }

        /// <summary>
        /// The same into output (a new DData when null).
        /// </summary>
        public DData Dump(DDirtyObject holder, int max, DData output)
        {
            DData data = output ?? new DData();
            this.CopyWords(holder, max, data);
            return data;
        }

        public void Clear(DDirtyObject holder)
        {
            this.RemoveWords(holder);
        }

        /// <summary>
        /// Reset's other name: the counters 0 to maxNo back to 0.
        /// </summary>
        public void Clear(DDirtyObject holder, int maxNo)
        {
            this.Reset(holder, maxNo);
        }
    }

    /// <summary>
    /// FragmentValue in int words, the layout FragmentArray32 shares.
    /// </summary>
    public class FragmentValue32 : FragmentValue
    {
        public FragmentValue32(string encode, int length) : base(encode, length, 32)
        {
        }

        /// <summary>
        /// Stores the array's words as this value's words.
        /// </summary>
        public void Copy(DDirtyObject holder, ref FragmentArray32 array)
        {
            for (int word = 0; word < array.WordCount; word++)
            {
                this.SetWord(holder, word, (uint) array.GetWord(word));
            }
        }
    }
}
