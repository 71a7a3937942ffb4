namespace ETModel
{
    /// <summary>
    /// The event of a maze log (DA.LogMaze): BattleStart 2 as CMD_MAZE_NULL_POINT logs a battle met; the others are guesses after the numbers 1 to 6 the other node commands log.
    /// </summary>
    public enum MazeActionType
    {
        BattleStart = 2,
        ShopBuy = 7,
        PetGet = 8,
        StoreyReward = 9,
        Next = 10,
        SelectRemains = 11,
        BattleSettle = 12,
    }
}
