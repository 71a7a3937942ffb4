namespace ETModel
{
    /// <summary>
    /// How each legion log type (the Type of its handler) is stored: a list
    /// keeping the latest entries, or a hash.
    /// </summary>
    public static class LegionLogRecordType
    {
        /// <summary>
        /// Every legion log is a list (guessed: all four are logs of events).
        /// </summary>
        public static bool IsListRecord(string type)
        {
            switch (type)
            {
                case "p1":	// news
                case "p2":	// aid
                case "p3":	// war
                case "p4":	// wild roar
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// How many entries a list log keeps (guessed).
        /// </summary>
        public static int GetListCapacity(string type)
        {
            return 50;
        }
    }
}
