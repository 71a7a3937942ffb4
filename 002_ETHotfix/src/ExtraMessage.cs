namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Player.AddExtraMessage) of the hook (idle) battles.
    /// </summary>
    public static class ExtraMessage
    {
        // The hook battle list changed (the battle type's); the number is guessed.
        public const int HookBattleListUpdata = 60;
    }
}
