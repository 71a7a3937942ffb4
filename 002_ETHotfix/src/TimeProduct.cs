namespace ETHotfix
{
    /// <summary>
    /// Production by time: every Period seconds makes Product; Update adds passed seconds to the
    /// Progress carried in, counting the whole periods in Times and keeping the rest in Progress.
    /// </summary>
    public struct TimeProduct
    {
        public int Period;

        public int Product;

        public int Times;

        public int Progress;

        public TimeProduct(int period, int product, int initial)
        {
            this.Period = period;
            this.Product = product;
            this.Times = 0;
            this.Progress = initial;
        }

        public void Update(int pass)
        {
            if (this.Period <= 0 || pass <= 0)
            {
                return;
            }
            long total = (long)this.Progress + pass;
            this.Times += (int)(total / this.Period);
            this.Progress = (int)(total % this.Period);
        }
    }
}
