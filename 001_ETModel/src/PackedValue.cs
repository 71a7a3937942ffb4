namespace ETModel
{
    /// <summary>
    /// Small numbers packed into the int (32-bit) or long (64-bit) words of a DDirtyObject: the word
    /// holding fragment 0 is stored under the encode key, word n under encode_n. Each fragment takes
    /// length bits, so a word holds (word bits / length) of them; a zero word is not stored.
    /// </summary>
    public abstract class PackedValue
    {
        private readonly string m_Encode;
        private readonly int m_WordBits;
        private readonly int m_PerWord;
        private readonly long m_Mask;

        public int Length { get; }

        protected PackedValue(string encode, int length, int wordBits)
        {
            this.m_Encode = encode;
            this.Length = length;
            this.m_WordBits = wordBits;
            this.m_PerWord = wordBits / length;
            this.m_Mask = length >= 64 ? -1L : (1L << length) - 1;
        }

        /// <summary>
        /// The largest number a fragment holds.
        /// </summary>
        public long MaxValue => this.m_Mask;

        protected string Key(int word)
        {
            return word == 0 ? this.m_Encode : this.m_Encode + "_" + word;
        }

        protected long GetWord(DDirtyObject holder, int word)
        {
            return this.m_WordBits == 32 ? (uint) holder.GetInt(this.Key(word)) : holder.GetLong(this.Key(word));
        }

        protected void SetWord(DDirtyObject holder, int word, long value)
        {
            if (this.m_WordBits == 32)
            {
                holder.CompareSetInt(this.Key(word), (int) value);
            }
            else
            {
                holder.CompareSetLong(this.Key(word), value);
            }
        }

        protected long GetBits(DDirtyObject holder, int index)
        {
            if (index < 0)
            {
                return 0;
            }

            return (this.GetWord(holder, index / this.m_PerWord) >> (index % this.m_PerWord * this.Length)) & this.m_Mask;
        }

        /// <summary>
        /// The number is cut to the fragment's bits.
        /// </summary>
        protected void SetBits(DDirtyObject holder, int index, long value)
        {
            if (index < 0)
            {
                return;
            }

            int word = index / this.m_PerWord;
            int shift = index % this.m_PerWord * this.Length;
            long old = this.GetWord(holder, word);
            this.SetWord(holder, word, (old & ~(this.m_Mask << shift)) | ((value & this.m_Mask) << shift));
        }

        /// <summary>
        /// Copies the stored words that hold the fragments 0 to maxIndex into output, under the same keys,
        /// so the copy reads as the holder did.
        /// </summary>
        protected void CopyWords(DDirtyObject holder, int maxIndex, DData output)
        {
            for (int word = 0; word <= maxIndex / this.m_PerWord; word++)
            {
                long value = this.GetWord(holder, word);
                if (value != 0)
                {
                    output[this.Key(word)] = this.m_WordBits == 32 ? (object) (int) value : value;
                }
            }
        }

        /// <summary>
        /// Drops every stored word.
        /// </summary>
        protected void RemoveWords(DDirtyObject holder)
        {
            foreach (string key in new System.Collections.Generic.List<string>(holder.GetReadOnlyData().Keys))
            {
                if (key == this.m_Encode || key.StartsWith(this.m_Encode + "_"))
                {
                    holder.TryRemove(key);
                }
            }
        }
    }
}
