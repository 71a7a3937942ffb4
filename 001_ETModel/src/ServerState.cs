namespace ETModel
{
    /// <summary>
    /// The state a server is in, as it answers the manager's ping: open (normal), open with a
    /// warning, in maintenance, or not answering at all (crash).
    /// </summary>
    public static class ServerState
    {
        public const int CRASH = -1;
        public const int Maintain = 0;
        public const int OPENED = 1;
        public const int WARNING = 2;

        public const int Normal = OPENED;

        /// <summary>
        /// Players may play: the server is open, with or without a warning.
        /// </summary>
        public static bool IsNormal(int state)
        {
            return state == OPENED || state == WARNING;
        }

        public static string GetDesc(int state)
        {
            switch (state)
            {
                case CRASH:
                    return "crash";
                case Maintain:
                    return "maintain";
                case OPENED:
                    return "opened";
                case WARNING:
                    return "warning";
                default:
                    return $"unknown({state})";
            }
        }
    }
}
