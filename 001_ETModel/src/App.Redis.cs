namespace ETModel
{
    /// <summary>
    /// The Dist redis keys of the login side.
    /// </summary>
    public static partial class App
    {
        /// <summary>
        /// The hash of every dist's state, one field per dist id.
        /// </summary>
        public static string LOGIN_DIST() => "login:dists";

        /// <summary>
        /// The hash of the dists an account has logged in to.
        /// </summary>
        public static string LOGIN_HISTORY(string account) => RedisConst.GenerateKey("login:history", account);
    }
}
