using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 跨服神域: a rank's score and the host's daily output.
    /// </summary>
    public static class ZoneGodConfig
    {
        /// <summary>
        /// Guessed: rank 1 scores highest, one point above each rank below it, out of the ranks the
        /// season rewards list (GodRegionSeasonRewardConfig, one row per rank); no rank, or one past
        /// the list, scores 0.
        /// </summary>
        public static int GetRankScore(int rank)
        {
            int maxRank = GodRegionSeasonRewardConfigCategory.Instance?.MaxId ?? 0;
            return rank > 0 && rank <= maxRank ? maxRank - rank + 1 : 0;
        }

        /// <summary>
        /// The host's output raised by its addition (the role's GodRegionAddition profit), as the
        /// other profits are applied: (1 + addition) * num.
        /// </summary>
        public static int CalcHostProduct(int num, Fix64 addition)
        {
            return ((1 + addition) * num).int_value;
        }
    }
}
