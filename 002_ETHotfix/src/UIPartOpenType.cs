namespace ETHotfix
{
    /// <summary>
    /// The part slots a team opens. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum UIPartOpenType
    {
        Army = 0,
        Turret = 1,
        Armor = 2,
    }
}
