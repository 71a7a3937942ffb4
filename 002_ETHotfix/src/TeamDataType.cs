namespace ETHotfix
{
    /// <summary>
    /// The data types a unit's DataType is compared with (UnitData.FixedDataType).
    /// </summary>
    public static class TeamDataType
    {
        // Guessed: BattleTeamData's type is 2, the plain unit's 0.
        public const int Domain = 3;
    }
}
