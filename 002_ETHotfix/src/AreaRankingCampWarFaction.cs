/*
 * Camp-war faction board of type 2061, whose members are factions keyed by the faction id as guid.
 * Scores are stored clamped at zero with no time part and read back the same way.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 阵营排行
    /// </summary>
    public class AreaRankingCampWarFaction : AreaRankingCampWar
    {
        public override int Type => 2061;

        protected override long BuildSortValue(int subType, long score, long joinTime)
            => System.Math.Max(0L, score);

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
            => entry.Score = System.Math.Max(0L, (long)sortValue);

        /// <summary>
        /// Skips the camp-war and base resolution entirely. The payload comes only from parsing the
        /// guid.
        /// </summary>
        public override async ETTask ResolveAsync(int subType,RankMember member)
        {
            ResolveFactionId(member);
            await ETTask.CompletedTask;
        }

        public override async ETTask ResolveAsync(int subType,RankMember[] members)
        {
            if (members != null)
            {
                foreach (var member in members)
                    ResolveFactionId(member);
            }
            await ETTask.CompletedTask;
        }

        private static void ResolveFactionId(RankMember member)
        {
            // Example: guid "3" gives Payload 3. A null member or a non-numeric guid leaves
            // everything unchanged.
            if (member != null && int.TryParse(member.Guid, out int factionId))
                member.Payload = factionId;
        }
    }
}
