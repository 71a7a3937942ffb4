namespace ETHotfix
{
    /// <summary>
    /// Names of the error keys that handlers answer through ResponseUtil.CommonError, beside the
    /// keys other handlers write as plain strings ("Data_Error", "Legion_LoadFailed", ...).
    /// </summary>
    public static partial class Language
    {
        public const string DATA_ERROR = "Data_Error";
        public const string LEGION_LOADFAILED = "Legion_LoadFailed";
        public const string LEGION_NOEXIST = "Legion_NoExist";
        public const string LEGION_PRIVILEGE_LIMIT = "Legion_Privilege_Limit";

        // The keys below appear nowhere as plain strings; they are guessed from the names, in the
        // style of the keys above.
        public const string FUNCTION_OFF = "Function_Off";
        public const string LEGION_NOAPPLICANT = "Legion_NoApplicant";
        public const string LEVEL_REWARD_NADDRAWN = "Level_Reward_NAdDrawn";
        public const string LEGION_BOSS_ACHIEVED = "Legion_Boss_Achieved";
        public const string LEGION_AID_COOLING = "Legion_Aid_Cooling";
    }
}
