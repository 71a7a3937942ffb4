namespace ETModel
{
    public partial class Role
    {
        public ZodiacInfo Zodiac { get; private set; }

        /// <summary>
        /// Builds the objects of the cycleb part from the role's data (called by Import).
        /// </summary>
        private void ImportCycleb(DData data)
        {
            this.Zodiac = this.AddDObject(new ZodiacInfo(this, data));
        }
    }
}
