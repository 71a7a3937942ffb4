/*
 * Holds the string tip keys for theme, activity and rally failures. Each constant is the nameof
 * its own identifier, so its value is exactly its name, and renaming a constant changes the key
 * that callers send.
 */
namespace ETModel
{
    public static partial class ErrorCode
    {
        // Tip keys of the theme and activity checks: each key its own name, as
        // ResponseUtil.CommonError takes it (as Constant.ErrorCode's).
        public const string Activity_AllBonused = nameof(Activity_AllBonused);
        /// <summary>
        /// These are const fields, so their strings are copied into calling code when it is
        /// compiled; a changed value only reaches other assemblies after they are rebuilt.
        /// </summary>
        public const string Activity_Bonused = nameof(Activity_Bonused);
        public const string Activity_Expired = nameof(Activity_Expired);
        public const string Activity_NoBonus = nameof(Activity_NoBonus);
        public const string Activity_NoBuyTimes = nameof(Activity_NoBuyTimes);
        public const string Activity_NoOpen = nameof(Activity_NoOpen);
        public const string Activity_NoRepeatChapter = nameof(Activity_NoRepeatChapter);
        public const string Activity_NoTimes = nameof(Activity_NoTimes);
        public const string Activity_NoVip = nameof(Activity_NoVip);
        public const string Activity_NoVip2 = nameof(Activity_NoVip2);
        public const string Activity_NotFinish = nameof(Activity_NotFinish);
        public const string Activity_OutTime = nameof(Activity_OutTime);
        public const string Activity_Over = nameof(Activity_Over);
        public const string Activity_RepeatMail = nameof(Activity_RepeatMail);
        public const string Activity_SalesSingle = nameof(Activity_SalesSingle);
        public const string Activity_Sellout = nameof(Activity_Sellout);
        /// <summary>
        /// Data_Error, NotEnough_Diamond and NotEnough_Item hold the same strings as ERR_DataError,
        /// ERR_NotEnough_Diamond and ERR_NotEnough_Item in the role part of this class, so either
        /// name gives the same key.
        /// </summary>
        public const string Data_Error = nameof(Data_Error);
        public const string NotEnough_Diamond = nameof(NotEnough_Diamond);
        public const string NotEnough_Item = nameof(NotEnough_Item);
        /// <summary>
        /// The keys from here on keep the capitals and underscores of their identifiers; for
        /// example, Rally_Rush_Bet_Limit is sent as exactly that text.
        /// </summary>
        public const string Rally_Draw_Empty = nameof(Rally_Draw_Empty);
        public const string Rally_Rush_AllDone = nameof(Rally_Rush_AllDone);
        public const string Rally_Rush_Bet_Limit = nameof(Rally_Rush_Bet_Limit);
        public const string Rally_Rush_Coin_NotEnough = nameof(Rally_Rush_Coin_NotEnough);
        public const string Rally_Rush_Expired = nameof(Rally_Rush_Expired);
        public const string Rally_Rush_Timeout = nameof(Rally_Rush_Timeout);
        /// <summary>
        /// Task_Finished sits among the theme keys without an Activity_ or Theme_ prefix, and its
        /// value is still just its name.
        /// </summary>
        public const string Task_Finished = nameof(Task_Finished);
        public const string Theme_Bonus_NoSelected = nameof(Theme_Bonus_NoSelected);
        public const string Theme_IceSnow_CantCancel = nameof(Theme_IceSnow_CantCancel);
        public const string Theme_IceSnow_ChargeUnlock = nameof(Theme_IceSnow_ChargeUnlock);
        public const string Theme_IceSnow_Game_Select = nameof(Theme_IceSnow_Game_Select);
        public const string Theme_IceSnow_House_Empty = nameof(Theme_IceSnow_House_Empty);
        public const string Theme_IceSnow_House_Lock = nameof(Theme_IceSnow_House_Lock);
        public const string Theme_IceSnow_NoSelectCount = nameof(Theme_IceSnow_NoSelectCount);
        public const string Theme_LuckyCode_Limit = nameof(Theme_LuckyCode_Limit);
        public const string Theme_MarketDraw_CountLimit = nameof(Theme_MarketDraw_CountLimit);
        public const string Theme_MarketDraw_Empty = nameof(Theme_MarketDraw_Empty);
    }
}
