namespace ETHotfix
{
    /// <summary>
    /// The class ids of the items the code names (currencies, experience, tokens).
    /// </summary>
    public static class ItemConstId
    {
        // Gold and Diamond as the callers give them (1001 for 金币馈赠, 1002 for the diamond month card and
        // the market's diamond cost); the rest are guessed.
        public const int Gold = 1001;
        public const int Diamond = 1002;
        public const int Exp = 3;
        public const int UnitExp = 4;
        public const int Dust = 5;
        public const int Activity = 6;
        public const int AthenaExp = 7;
        public const int CampWarAuctionToken = 8;
        public const int CampWarToken = 9;
        public const int Piece_Relic = 10;
        public const int ResidentEngram = 11;
        public const int RewardBoardPoints = 12;
        public const int ZoneCupVoteCoin = 13;
        public const int ZoneLegionCupVoteCoin = 14;
        // 军团币, given for a legion aid; guessed after ItemId's numbers.
        public const int UnionCoin = 19;
    }
}
