namespace ETModel
{
    /// <summary>
    /// How each log record type is kept: in the server's shared "sysrole" mailbox or the receiver's,
    /// under its own handler or the shared "draw" one, as a capped list or a hash.
    /// </summary>
    public static class LogRecordType
    {
        /// <summary>
        /// The server-wide types: p28, the one the code records for the whole server (the camp war
        /// faction changes, LogRecordServer/ClearLogRecordServer).
        /// </summary>
        public static bool IsServerRecord(string type)
        {
            return type == "p28";
        }

        /// <summary>
        /// The draw types kept by the "draw" handler. Guessed: the types named "draw..."; the draws
        /// with their own handlers (p6 to p9, p14, p15, p21, p23, p24) are not among them.
        /// </summary>
        public static bool IsDrawRecord(string type)
        {
            return type.StartsWith("draw");
        }

        /// <summary>
        /// Guessed: no type is a capped list; every type is kept as a hash, which its handler may
        /// prune (CleanupAsync).
        /// </summary>
        public static bool IsListRecord(string type)
        {
            return false;
        }

        /// <summary>
        /// The entries a list type keeps; no type is a list (see IsListRecord).
        /// </summary>
        public static int GetListCapacity(string type)
        {
            return 0;
        }
    }
}
