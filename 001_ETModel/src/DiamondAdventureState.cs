namespace ETModel
{
    /// <summary>
    /// The state of the node a diamond adventure run stands on: not played yet or complete.
    /// </summary>
    public enum DiamondAdventureState
    {
        // Init is 0 as the daily reset sets it; Complete is 1, the state the battle commands refuse.
        Init = 0,
        Complete = 1,
    }
}
