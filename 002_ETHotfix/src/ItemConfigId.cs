namespace ETHotfix
{
    /// <summary>
    /// The class ids of the items explore and fishing give; the currencies are ItemConstId's.
    /// </summary>
    public static class ItemConfigId
    {
        public const int Gold = ItemConstId.Gold;
        public const int Exp = ItemConstId.Exp;
        public const int RewardUnitExp = ItemConstId.UnitExp;
        public const int RewardDust = ItemConstId.Dust;
        public const int RewardDiamond = ItemConstId.Diamond;
        public const int RewardBoardPoints = ItemConstId.RewardBoardPoints;
        // Guessed, after ItemConstId's and ItemId's.
        public const int FishingBait = 19;
    }
}
