namespace ETModel
{
    /// <summary>
    /// The grid an AStarPathComponent walks (secret map squares, dice map road). The numbers are guessed.
    /// </summary>
    public enum AStarType
    {
        Square = 0,
        DiceMap = 1,
    }
}
