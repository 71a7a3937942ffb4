namespace ETHotfix
{
    /// <summary>
    /// The state a hook (idle) battle is given when it is started again (HookBattleEns.State, read as a BattleState).
    /// </summary>
    public enum HookBattleState
    {
        // Not yet simulated: BattleState.None, which ContinueHookBattle takes up (a guess).
        NotReady = BattleState.None,
    }
}
