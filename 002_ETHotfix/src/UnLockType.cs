namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock) of the challenge dungeon.
    /// </summary>
    public static class UnLockType
    {
        // Guessed from the callers, after FunctionType's.
        public const int ChallengeDungeon = 63;
    }
}
