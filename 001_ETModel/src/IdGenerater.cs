using System.Threading;

namespace ETModel
{
    public static class IdGenerater
    {
        private static long instanceId;
        private static long id = (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1500000000L) << 20;

        public static long GenerateInstanceId()
        {
            return Interlocked.Increment(ref instanceId);
        }

        /// <summary>
        /// Unique within this process and increasing across restarts, as it starts from the time.
        /// </summary>
        public static long GenerateId()
        {
            return Interlocked.Increment(ref id);
        }
    }
}
