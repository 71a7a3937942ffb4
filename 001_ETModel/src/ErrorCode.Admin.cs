namespace ETModel
{
    /// <summary>
    /// The errors of admin operations, answered to the web admin as its result codes
    /// (ETHotfix.AdminResult.Code).
    /// </summary>
    public static partial class ErrorCode
    {
        /// <summary>
        /// A dist alias without a name (AdminResult.Code.BadDistName).
        /// </summary>
        public const int ERR_DistAliasFail1 = 4010;

        /// <summary>
        /// A dist alias whose name another dist has (AdminResult.Code.DuplicateDistName).
        /// </summary>
        public const int ERR_DistAliasFail2 = 4011;

        /// <summary>
        /// The database call failed (AdminResult.Code.DBFailure).
        /// </summary>
        public const int ERR_MongoError = 1007;
    }
}
