namespace ETHotfix
{
    /// <summary>
    /// The tip keys the unit, name and gift code commands answer errors with (ResponseUtil.CommonError), by
    /// name: each is its own name, as CommonTipsDesc's are.
    /// </summary>
    public static class ErrorResponseTip
    {
        public const string Activity_Bonused = "Activity_Bonused";
        public const string Code_FormatInvalid = "Code_FormatInvalid";
        public const string Data_Error = "Data_Error";
        public const string Dismiss_Remain = "Dismiss_Remain";
        public const string Draw_NotEnough_RaceToken = "Draw_NotEnough_RaceToken";
        public const string Name_NotEnough_Diamond = "Name_NotEnough_Diamond";
        public const string Name_Repeat = "Name_Repeat";
        public const string Name_Same = "Name_Same";
        public const string NotEnough_Diamond = "NotEnough_Diamond";
        public const string Unit_NoFound = "Unit_NoFound";
        public const string Unit_NoHave = "Unit_NoHave";
    }
}
