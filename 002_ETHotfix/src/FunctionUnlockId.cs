namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock) of the explore, fishing and VIP features.
    /// </summary>
    public static class FunctionUnlockId
    {
        // The explore is unlock 5, as CMD_Explore checks it and Player.DoUnlock sets it up; the others are guessed from
        // the callers, after the numbers UnlockType and UnlockCondition use.
        public const int EXPLORE = 5;
        public const int BAIT_BUY = 61;
        public const int VIP = 66;
    }
}
