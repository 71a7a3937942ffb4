namespace ETConfig
{
    public static class Constant
    {
        /// <summary>
        /// Tip keys for errors, each key its own name, as ResponseUtil.CommonError takes it.
        /// </summary>
        public static class ErrorCode
        {
            public const string Data_Error = nameof(Data_Error);
        }
    }
}
