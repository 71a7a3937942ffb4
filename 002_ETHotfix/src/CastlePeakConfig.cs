using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 堡垒之巅: the packed score (region and the score within it) and the robots' ids.
    /// </summary>
    public static class CastlePeakConfig
    {
        // Guessed packing: the region above the low 16 bits, so a higher region always ranks above
        // any score of a lower one.
        private const int ScoreBits = 16;

        public static int BuildScore(int region, int score)
        {
            return (region << ScoreBits) | (score & ((1 << ScoreBits) - 1));
        }

        public static (int, int) ParseScore(int value)
        {
            return (value >> ScoreBits, value & ((1 << ScoreBits) - 1));
        }

        /// <summary>
        /// The localize key of a region's name (the key's form guessed, as the mails name it).
        /// </summary>
        public static string GetRegionNameKey(long region)
        {
            return $"CastlePeak_Region_{region}";
        }

        /// <summary>
        /// A robot's actor id is of no server (app id 0, as the ladder's robots are made).
        /// </summary>
        public static bool IsRobot(long actorId)
        {
            return actorId.AppId() == 0;
        }
    }
}
