using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The errors a command or a server call answers with (ResponseUtil.CommonError): a reply
    /// fails when it carries an error key, which is also the text key the client shows.
    /// </summary>
    public static partial class ErrType
    {
        public const string Activity_Over = nameof(Activity_Over);
        public const string Battle_NotMatch = nameof(Battle_NotMatch);
        public const string Data_Error = nameof(Data_Error);
        public const string DiceMap_Can_Upgrade = nameof(DiceMap_Can_Upgrade);
        public const string DiceMap_Event_IsDone = nameof(DiceMap_Event_IsDone);
        public const string DiceMap_Event_Stop_NotEnough = nameof(DiceMap_Event_Stop_NotEnough);
        public const string DiceMap_Event_Upgrade_Error = nameof(DiceMap_Event_Upgrade_Error);
        public const string DiceMap_No_Event = nameof(DiceMap_No_Event);
        public const string DiceMap_Node_Error = nameof(DiceMap_Node_Error);
        public const string DiceMap_Shop_Expired = nameof(DiceMap_Shop_Expired);
        public const string IllegalityParameter = nameof(IllegalityParameter);
        public const string NotEnough_Diamond = nameof(NotEnough_Diamond);
        public const string NotEnough_Item = nameof(NotEnough_Item);
        public const string Unlock_Function = nameof(Unlock_Function);

        /// <summary>
        /// The number the login answers a blocked account with (response.Error, beside the
        /// "User_Login_Blocked" text); the number is guessed from C2L_LoginHandler.
        /// </summary>
        public const int User_Login_Blocked = 102201;

        /// <summary>
        /// A reply succeeds when there is one and it carries no error.
        /// </summary>
        public static bool IsSuccess(this DData result)
        {
            return result != null && !result.ContainsKey(ResponseUtil.ErrorKey);
        }

        /// <summary>
        /// The error of a failed reply; "Server_Error" when there was no reply.
        /// </summary>
        public static string GetErrorDesc(DData result)
        {
            return result == null ? "Server_Error" : result.QueryString(ResponseUtil.ErrorKey);
        }
    }
}
