namespace ETHotfix
{
    /// <summary>
    /// Where enemies of a level come in. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum LevelBirthDirect
    {
        None = 0,
        Left = 1,
        MiddleLeft = 2,
        MiddleRight = 3,
        Right = 4,
    }
}
