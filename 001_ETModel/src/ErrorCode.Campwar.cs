namespace ETModel
{
    public static partial class ErrorCode
    {
        /// <summary>
        /// A DB request found no document to work on (the number is ours).
        /// </summary>
        public const int ERR_DBNotFound = 102201;
    }
}
