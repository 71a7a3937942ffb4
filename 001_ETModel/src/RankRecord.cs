namespace ETModel
{
    /// <summary>
    /// A ranking entry without the member's figure.
    /// </summary>
    public class RankRecord : IRankEntry
    {
        public string Guid { get; set; }
        public int Rank { get; set; }
        public long Score { get; set; }
        public long SortValue { get; set; }
        public long Payload { get; set; }
    }
}
