namespace ETModel
{
    /// <summary>
    /// What the login server sent for a coming login to this game server (message 7002), kept
    /// under its cookie until the client logs in with it as its key.
    /// </summary>
    public class LoginParameter
    {
        public LoginParameter(DData args)
        {
            this.Key = args.QueryLong("cookie");
            this.Account = args.QueryString("account");
            this.Guid = args.QueryString("guid");
            this.IsReconnect = args.QueryBoolean("reconnect");
            this.User = args.QueryData("user");
        }

        public long Key { get; }

        public string Account { get; }

        public string Guid { get; }

        public long ActorId => RadixHelper.UID(this.Guid);

        public bool IsReconnect { get; }

        /// <summary>
        /// The account's data from the login server.
        /// </summary>
        public DData User { get; }

        /// <summary>
        /// The account the player logs in with, from the login server's user data.
        /// </summary>
        public User BuildUser()
        {
            return new User(this.Account, this.User);
        }

        /// <summary>
        /// The client kind the login came from.
        /// </summary>
        public int ClientType { get; set; }
    }
}
