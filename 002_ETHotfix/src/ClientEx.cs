namespace ETHotfix
{
    /// <summary>
    /// The types of the extra messages (Player.AddExtraMessage) that tell the client what changed.
    /// </summary>
    public static class ClientEx
    {
        // Guessed from the callers: the numbers the numbered calls use (5-93) are left clear.
        public const int RefreshPowers = 101;
        public const int ResonanceRefreshUnits = 102;
        public const int UpdateAppellationContainer = 103;
        public const int UpdateDailyRecord = 104;
        public const int UpdateDailyTaskProg = 105;
        public const int UpdateDestinyArenaData = 106;
        public const int UpdateDiamond = 107;
        public const int UpdateGold = 108;
        public const int UpdateItem = 109;
        public const int UpdateRecord = 110;
        public const int UpdateTaskProg = 111;
        public const int UpdateUnitContainer = 112;
        public const int UpdateUnitExp = 113;
        public const int UpdateUnlock = 114;
        public const int UpdateVipLevel = 115;
        public const int UpdateVoucher = 116;
        public const int UpdateWeeklyRecord = 117;
        public const int UpdateWeeklyTaskProg = 118;
    }
}
