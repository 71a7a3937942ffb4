namespace ETModel
{
    /// <summary>
    /// A ranking entry with the member's figure (name, icon, frame, title, power, dist).
    /// </summary>
    public class RankMember : RankRecord
    {
        public string Name { get; set; }
        public int Icon { get; set; }
        public long Frame { get; set; }
        public long Title { get; set; }
        public long Power { get; set; }
        public int Dist { get; set; }
    }
}
