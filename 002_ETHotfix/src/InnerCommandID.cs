namespace ETHotfix
{
    /// <summary>
    /// The inner commands the login server sends to the game servers (their handlers in
    /// LoginComponent carry the same numbers); each name ends in its number.
    /// </summary>
    public static class InnerCommandID
    {
        public const ushort C7001_GM_ACCOUNT_CREATE = 7001;
        public const ushort L7002_LOGIN = 7002;
        public const ushort C4008_QUERY_ROLE_INFO = 4008;
        public const ushort L4009_REFRESH_DISTS = 4009;
        public const ushort C4011_QUERY_ROLEB_INFO = 4011;
        public const ushort C7006_BLOCK_USER = 7006;
        public const ushort C7007_BAN_CHAT = 7007;
        public const ushort C7008_UNBAN_CHAT = 7008;
    }
}
