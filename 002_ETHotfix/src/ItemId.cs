namespace ETHotfix
{
    /// <summary>
    /// The class ids of items the commands name; the currencies are ItemConstId's.
    /// </summary>
    public enum ItemId
    {
        GOLD = ItemConstId.Gold,
        DIAMOND = ItemConstId.Diamond,
        Diamond = ItemConstId.Diamond,
        UNIT_EXP = ItemConstId.UnitExp,
        // 能量点: the reward board's points (PlayerExtension.GetRewardBoardPointsPercent).
        ENERGY_POINTS = ItemConstId.RewardBoardPoints,
        // The numbers below are guessed, after ItemConstId's.
        DeleteGoldMail = 15,
        CustomEngramCore = 16,
        DrawChip = 17,
        Chip = 18,
    }
}
