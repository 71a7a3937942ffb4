namespace ETHotfix
{
    /// <summary>
    /// Item class ids the dismissal and the tutorial's explore rewards name.
    /// </summary>
    public enum RewardType
    {
        // From the callers: STORY_POINT is the unit experience a dismissal refunds (the dismiss row's UnitExp),
        // HERODUST the hero dust item 1239 the resonance level-up takes, DIAMOND the diamonds. Guessed:
        // TUNGCHIP (the dismiss row's DismissCoin) as gold, and the explore tutorial's items after ItemIdFixed's.
        TUNGCHIP = ItemConstId.Gold,
        DIAMOND = ItemConstId.Diamond,
        STORY_POINT = ItemConstId.UnitExp,
        HERODUST = 1239,
        STUDY_POINT = 21,
        ExploreTutorial = 22,
    }
}
