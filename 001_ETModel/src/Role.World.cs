namespace ETModel
{
    /// <summary>
    /// The role's objects of the world's plays.
    /// </summary>
    public partial class Role
    {
        public ZoneDanInfo ZoneDanInfo { get; private set; }

        public DestinyArenaInfo DestinyArenaInfo { get; private set; }

        /// <summary>
        /// The role's legion: which one it is in, and its own legion counters.
        /// </summary>
        public LegionInfo Legion { get; private set; }

        /// <summary>
        /// Builds the world's objects from the role's data (called by Import).
        /// </summary>
        private void ImportWorld(DData data)
        {
            this.ZoneDanInfo = this.AddDObject(new ZoneDanInfo(this, data));
            this.DestinyArenaInfo = this.AddDObject(new DestinyArenaInfo(this, data));
            this.Legion = this.AddDObject(new LegionInfo(this, data));
        }
    }
}
