namespace ETModel
{
    public partial class Role
    {
        public ZodiacInfo Zodiac { get; private set; }

        partial void ImportCycleb(DData data)
        {
            this.Zodiac = this.AddDObject(new ZodiacInfo(this, data));
        }
    }
}
