namespace ETModel
{
    public static partial class ErrorCode
    {
        /// <summary>
        /// The player logged out, so its session is closed (the number is ours).
        /// </summary>
        public const int ERR_LoginOutRemoveSession = 102101;
    }
}
