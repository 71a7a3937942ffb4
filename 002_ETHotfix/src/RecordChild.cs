namespace ETHotfix
{
    /// <summary>
    /// Sub types of record types (Player.GetRecord(type, subType)).
    /// </summary>
    public static class RecordChild
    {
        // Guessed from the caller (DA.LogDraw: the lottery draws counted under RecordId.AcupointWallMax).
        public const int ArtisanAcupointLotteryTimes = 1;
    }
}
