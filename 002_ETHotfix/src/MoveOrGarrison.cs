namespace ETHotfix
{
    /// <summary>
    /// The "type" of a camp war move request: 2 garrisons the member in the city, any other value
    /// is a temporary stay (the move).
    /// </summary>
    public enum MoveOrGarrison
    {
        MOVE = 1,
        GARRISON = 2,
    }
}
