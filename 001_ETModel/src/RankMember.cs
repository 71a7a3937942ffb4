namespace ETModel
{
    /// <summary>
    /// A ranking entry with the member's figure (name, icon, frame, title, power, dist, ...).
    /// </summary>
    public class RankMember : RankRecord
    {
        /// <summary>
        /// The entry of a board nobody is on.
        /// </summary>
        public static readonly RankMember Null = new RankMember();

        public string Name { get; set; }
        public int Icon { get; set; }
        public long Frame { get; set; }
        public long Title { get; set; }
        public long Power { get; set; }
        public int Dist { get; set; }

        /// <summary>
        /// More figure values a board shows with the entry.
        /// </summary>
        public int[] Payloads { get; set; }

        /// <summary>
        /// The level of a legion's entry (legion boards).
        /// </summary>
        public int LegionLevel { get; set; }
    }
}
