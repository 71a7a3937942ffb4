using System.Threading;

namespace ETModel
{
    public static class IdGenerater
    {
        private static long instanceId;
        private static long id = (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1500000000L) << 16;

        /// <summary>
        /// The app id of this process (set with its options): the top 16 bits of every id, so
        /// RadixHelper.AppId finds the server an id was made on.
        /// </summary>
        public static int AppId;

        public static long GenerateInstanceId()
        {
            return Interlocked.Increment(ref instanceId);
        }

        /// <summary>
        /// The app id over a counter unique within this process and increasing across restarts,
        /// as it starts from the time.
        /// </summary>
        public static long GenerateId()
        {
            return GenerateId(AppId);
        }

        /// <summary>
        /// The same under another app id (0 for ids of no server, such as the ladder's robots).
        /// </summary>
        public static long GenerateId(int appId)
        {
            return ((long)appId << 48) + Interlocked.Increment(ref id);
        }
    }
}
