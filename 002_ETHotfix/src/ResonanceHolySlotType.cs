namespace ETHotfix
{
    /// <summary>
    /// The resonance holy slots a team's holy-item check scans (BattleTeamData passes it as the slot
    /// count of ContainsHolySlotValue).
    /// </summary>
    public enum ResonanceHolySlotType
    {
        // Guessed: the 20 holy slots PlayerCompareConfigCategory scans for the same check.
        MainUnit = 20,
    }
}
