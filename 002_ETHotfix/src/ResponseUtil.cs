using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The replies of commands and server calls: an empty bag for success, or a bag with the error
    /// (a text key) and the arguments the text is filled with.
    /// </summary>
    public static class ResponseUtil
    {
        public const string ErrorKey = "_err";
        public const string ArgsKey = "_args";

        /// <summary>
        /// A new bag each time: callers add their results to it.
        /// </summary>
        public static DData Success => new DData();

        public static ETTask<DData> SuccessTask()
        {
            return ETTask.FromResult(Success);
        }

        /// <summary>
        /// The error of a check that answers with its text key (null when it passes).
        /// </summary>
        public static DData CommonError(this string error)
        {
            return CommonError(error, System.Array.Empty<object>());
        }

        public static DData CommonError(string error = ErrType.Data_Error, params object[] args)
        {
            DData result = new DData(ErrorKey, error ?? string.Empty);
            if (args != null && args.Length > 0)
            {
                string[] texts = new string[args.Length];
                for (int i = 0; i < args.Length; ++i)
                {
                    texts[i] = args[i]?.ToString();
                }

                result.Set(ArgsKey, texts);
            }

            return result;
        }

        public static byte[] CommonErrorBytes(string error)
        {
            return CommonError(error).ToProtoBytes();
        }

        /// <summary>
        /// The reply of a command that was not run (no such player or command).
        /// </summary>
        public static byte[] Null => new DData().ToProtoBytes();

        /// <summary>
        /// The reply while the server is in maintenance.
        /// </summary>
        public static byte[] Maintain => CommonErrorBytes("Server_Maintain");
    }
}
