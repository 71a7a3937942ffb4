namespace ETModel
{
    /// <summary>
    /// Error codes of responses and sessions. Up to 100000 they are socket errors (a failed
    /// connection); above it, errors of the server that answered.
    /// </summary>
    public static partial class ErrorCode
    {
        public const int ERR_Success = 0;

        /// <summary>
        /// The handler of the request threw; the response carries the exception text.
        /// </summary>
        public const int ERR_RpcFail = 102001;

        /// <summary>
        /// No response came within the call's time limit.
        /// </summary>
        public const int ERR_RpcTimeout = 102002;

        /// <summary>
        /// The session was closed before the response came.
        /// </summary>
        public const int ERR_SessionDisposed = 102003;
    }
}
