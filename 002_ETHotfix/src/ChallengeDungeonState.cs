namespace ETHotfix
{
    /// <summary>
    /// Dungeon state values from Lock 0 to Complete 4, with Single, Multi and Repeat between.
    /// </summary>
    public enum ChallengeDungeonState
    {
        Lock = 0,
        Single = 1,
        Multi = 2,
        Repeat = 3,
        Complete = 4
    }
}
