namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock) of the challenge dungeon.
    /// </summary>
    public static class UnLockType
    {
        // Unlock 148, which Player.DoUnlock sets up (the dungeon's daily state).
        public const int ChallengeDungeon = 148;
    }
}
