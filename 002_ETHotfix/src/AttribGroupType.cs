namespace ETHotfix
{
    /// <summary>
    /// Groups a battle field refreshes on a camp: the power suppression between camps and the level's difficulty buffs. The numbers are a guess, clear of the other group ids.
    /// </summary>
    public enum AttribGroupType
    {
        CampPowerSuppress = 211,
        Difficulty = 212,
    }
}
