using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Flags by index, packed into long words (see PackedValue).
    /// </summary>
    public class BitFlagValue : PackedValue
    {
        public BitFlagValue(string encode, int length) : base(encode, length, 64)
        {
        }

        protected BitFlagValue(string encode, int length, int wordBits) : base(encode, length, wordBits)
        {
        }

        public bool Check(DDirtyObject holder, int index)
        {
            return this.GetBits(holder, index) != 0;
        }

        /// <summary>
        /// As Check, on a holder's exported data (its GetReadOnlyData copy).
        /// </summary>
        public bool Check(DData data, int index)
        {
            return this.Check(new DDirtyObject(null, data, false), index);
        }

        public void Set(DDirtyObject holder, int index, bool flag = true)
        {
            this.SetBits(holder, index, flag ? 1 : 0);
        }

        /// <summary>
        /// Clears the flags 0 to maxNo.
        /// </summary>
        public void Clear(DDirtyObject holder, int maxNo)
        {
            for (int i = 0; i <= maxNo; i++)
            {
                this.SetBits(holder, i, 0);
            }
        }

        /// <summary>
        /// Clears one stored word (group) of flags.
        /// </summary>
        public void Reset(DDirtyObject holder, int group = 0)
        {
            this.SetWord(holder, group, 0);
        }

        /// <summary>
        /// The first clear flag from min to max, or max + 1 when all are set.
        /// </summary>
        public int FirstFalse(DDirtyObject holder, int max, int min = 0)
        {
            for (int i = min; i <= max; i++)
            {
                if (!this.Check(holder, i))
                {
                    return i;
                }
            }

            return max + 1;
        }

        /// <summary>
        /// The first set flag from min to max, or -1.
        /// </summary>
        public int FirstTrue(DDirtyObject holder, int max, int min = 0)
        {
            for (int i = min; i <= max; i++)
            {
                if (this.Check(holder, i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// How many of the flags 0 to max are set.
        /// </summary>
        public int TotalTrue(DDirtyObject holder, int max)
        {
            int count = 0;
            for (int i = 0; i <= max; i++)
            {
                if (this.Check(holder, i))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// The set flags of 0 to max, as index: true.
        /// </summary>
        public DData Dump(DDirtyObject holder, int max)
        {
            DData data = new DData();
            for (int i = 0; i <= max; i++)
            {
                if (this.Check(holder, i))
                {
                    data[DData.KEY(i)] = true;
                }
            }

            return data;
        }

        /// <summary>
        /// As Dump, into the given bag.
        /// </summary>
        public void Dump(DDirtyObject holder, int max, DData output)
        {
            for (int i = 0; i <= max; i++)
            {
                if (this.Check(holder, i))
                {
                    output[DData.KEY(i)] = true;
                }
            }
        }
    }

    /// <summary>
    /// BitFlagValue in int words.
    /// </summary>
    public class BitFlagValue32 : BitFlagValue
    {
        public BitFlagValue32(string encode, int length) : base(encode, length, 32)
        {
        }
    }
}
