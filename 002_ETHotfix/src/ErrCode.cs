namespace ETHotfix
{
    /// <summary>
    /// The tip keys the holy item, holy vault and hero commands answer errors with, taken by name
    /// (nameof(ErrCode.Data_Error)); each is also its own name, as CommonTipsDesc's are.
    /// </summary>
    public static class ErrCode
    {
        public const string Activity_Over = "Activity_Over";
        public const string Battle_NotMatch = "Battle_NotMatch";
        public const string Daily_Boss_BuyLimit = "Daily_Boss_BuyLimit";
        public const string Data_Error = "Data_Error";
        public const string HeroDrill_NoReward = "HeroDrill_NoReward";
        public const string HolyItem_MaxLevel = "HolyItem_MaxLevel";
        public const string HolyItem_UnLock = "HolyItem_UnLock";
        public const string HolyItem_UpgradeItem_Deficiency = "HolyItem_UpgradeItem_Deficiency";
        public const string NotEnough_Diamond = "NotEnough_Diamond";
        public const string Unlock_Function = "Unlock_Function";
    }
}
