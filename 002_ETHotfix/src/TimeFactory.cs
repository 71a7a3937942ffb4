namespace ETHotfix
{
    /// <summary>
    /// A value that grows with time up to a cap (energy, balanced seconds): Value as of Time.
    /// Balance adds amount for each whole period passed since Time and moves Time on by those
    /// periods, the rest of a period carried; a full value gains nothing and Time follows the
    /// clock. With zeroIsNow a Time of 0 (reset) starts the count now instead of at 0.
    /// </summary>
    public class TimeFactory
    {
        public int Value { get; private set; }

        public long Time { get; private set; }

        private readonly bool m_ZeroIsNow;

        public TimeFactory(int value, long time, bool zeroIsNow = false)
        {
            this.Value = value;
            this.Time = time;
            this.m_ZeroIsNow = zeroIsNow;
        }

        /// <summary>
        /// Returns what was added (0 for nothing).
        /// </summary>
        public int Balance(int period, int amount, int max, long now)
        {
            if (this.Time <= 0 && this.m_ZeroIsNow)
            {
                this.Time = now;
                return 0;
            }
            if (this.Value >= max)
            {
                this.Time = now;
                return 0;
            }
            if (period <= 0 || now <= this.Time)
            {
                return 0;
            }
            long steps = (now - this.Time) / period;
            if (steps <= 0)
            {
                return 0;
            }
            long gained = steps * amount;
            if (this.Value + gained >= max)
            {
                gained = max - this.Value;
                this.Value = max;
                this.Time = now;
            }
            else
            {
                this.Value += (int)gained;
                this.Time += steps * period;
            }
            return (int)gained;
        }
    }
}
