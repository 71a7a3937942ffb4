namespace ETModel
{
    /// <summary>
    /// One entry of a ranking board: who, at which rank, with which score. SortValue is the value
    /// the board sorts by (the score, maybe with the join time packed in).
    /// </summary>
    public interface IRankEntry
    {
        string Guid { get; set; }
        int Rank { get; set; }
        long Score { get; set; }
        long SortValue { get; set; }
        long Payload { get; set; }
    }
}
