namespace ETHotfix
{
    /// <summary>
    /// Activity ids (Role.GetActivity) the code names.
    /// </summary>
    public static class ActivityType
    {
        // Guessed from the callers.
        public const int ActivityAds = 1;
        public const int ActivityMingYu = 2;
        public const int Ads = 3;
        public const int DailyChargeShop = 4;
        public const int DailySign = 14; // as repair_data's GetActivity<ActivityDailySign>(14) and ActivitiesConfig.DailySign
        public const int Day = 6;
        public const int DiamondMonthlyCard = 7;
        public const int MazeAssist = 8;
        public const int QQGroup = 9;
        public const int ReturnV10 = 10;
        public const int Week = 11;
    }
}
