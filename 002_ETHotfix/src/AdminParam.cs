namespace ETHotfix
{
    /// <summary>
    /// The argument names of admin requests and admin operations.
    /// </summary>
    public static class AdminParam
    {
        public const string Account = "account";
        public const string Password = "password";
        public const string Oper = "oper";
        public const string Args = "args";
        public const string State = "state";
        public const string Value = "value";
        public const string Version = "version";
    }
}
