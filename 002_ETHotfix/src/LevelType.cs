namespace ETHotfix
{
    /// <summary>
    /// The kind of level a battle field plays. RaceTower is 56000 (role_oper reads race towers as 56000 + 1000 * (race - 1)); the other numbers are a guess.
    /// </summary>
    public enum LevelType
    {
        Other = 0,
        CampWar = 1,
        Challenge = 2,
        RaceTower = 56000,
        TrialTowerAll = 56001,
        TrialTowerSingle = 56002,
    }
}
