namespace ETModel
{
    /// <summary>
    /// A legion member as a legion's view lists it: the member's figure, post and times.
    /// </summary>
    public class LegionMemberFigure
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public int Icon { get; set; }
        public long Frame { get; set; }
        public long Title { get; set; }
        public long Power { get; set; }
        public int Dist { get; set; }
        public int Post { get; set; }
        public long JoinTime { get; set; }

        /// <summary>
        /// Seconds since the member went offline; 0 while online.
        /// </summary>
        public long OfflineTime { get; set; }
    }
}
