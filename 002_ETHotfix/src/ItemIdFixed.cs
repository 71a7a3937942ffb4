namespace ETHotfix
{
    /// <summary>
    /// Item class ids the bounty board's refresh names.
    /// </summary>
    public enum ItemIdFixed
    {
        // 悬赏令: a paid refresh's item; guessed after ItemConstId's and ItemId's numbers.
        RewardBoardChallenge = 20,
    }
}
