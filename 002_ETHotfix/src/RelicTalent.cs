namespace ETHotfix
{
    /// <summary>
    /// The relics used by their handler (ARelicHandler.Type) that CMD_RELIC_USE_ASS uses in turn.
    /// </summary>
    public enum RelicTalent
    {
        // Matched to the four handlers by what they do: DrawSub the draw tickets, Patrol the explore
        // ahead, Warehouse the box; Defend the hammer (the one left, and the one that reads arg1).
        DrawSub = 50001,
        Patrol = 50002,
        Warehouse = 50003,
        Defend = 50004,
    }
}
