namespace ETHotfix
{
    /// <summary>
    /// The hook (idle) battles by the number HookBattleContainer keeps them under, a battle type's.
    /// </summary>
    public enum HookBattleType
    {
        // The tower (心灵回廊), whose hook battle the tower's start and settlement clear; guessed as BattleType.Tower's number.
        Challenge = (int)BattleType.Tower,
    }
}
