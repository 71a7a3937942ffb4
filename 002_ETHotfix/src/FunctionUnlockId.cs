namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock) of the explore, fishing and VIP features.
    /// </summary>
    public static class FunctionUnlockId
    {
        // Guessed from the callers, after the numbers UnlockType and UnlockCondition use.
        public const int EXPLORE = 60;
        public const int BAIT_BUY = 61;
        public const int VIP = 66;
    }
}
