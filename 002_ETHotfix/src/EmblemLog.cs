namespace ETHotfix
{
    /// <summary>
    /// The codes of the emblem log records (DA.LogEmblem, Log_Emblem).
    /// </summary>
    public static class EmblemLog
    {
        public static class LogEmblem
        {
            // Guessed from the callers (the compose and decompose commands log type 1).
            public enum EmblemGetType
            {
                Get = 1,
                SlotGet = 2,
            }

            public new enum GetType
            {
                get = 0,
            }
        }
    }
}
