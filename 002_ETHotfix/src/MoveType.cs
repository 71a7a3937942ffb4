namespace ETHotfix
{
    /// <summary>
    /// How a shot flies (a skill's ShootType). Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum MoveType
    {
        Line = 0,
        Bias = 1,
        Fall = 2,
    }
}
