/*
 * Runs the anniversary cake ranking. After the normal rank balance, the first server of a zone
 * posts a message to the zone server. DoDividendBonus mails one dividend tier to every listed
 * record, and QueryDividend reports the top-100 score sum with its tier bonus. Both paths find the
 * tier through GetDividendConfig.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// ===周年庆活动 - 周年蛋糕===
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.AnniversaryCake)]
    public class Theme_AnniversaryCake : Theme_RankHomoTask
    {
        protected override void DoBalance(long date)
        {
            // The base balance runs first; the zone message is extra.
            base.DoBalance(date);
            //本战区第一个结算的服发分红
            if (Support && RankConfig.IsZoneRank(RankType) && IsZoneFirst(date))
            {
                // The payload carries the activity id, the rank date and the current game time.
                DData req = new DData("id", ID, "date", date, "time", DateMgr.Game.Now);
                Api.Zone.PostZone(GetRankStartTime(date), (ushort)ZoneMsgType.C2Z_AnniversaryCakeMsg, req);
            }
        }

        /// <summary>
        /// 给本服上榜玩家发放战区前100名层数和分红
        /// </summary>
        public void DoDividendBonus(IList<RankRecord> records, long sum, long time)
        {
            if (records == null || records.Count == 0)
            {
                return;
            }

            var config = GetDividendConfig(sum);
            if (config == null)
            {
                // An unmatched sum is logged and no mail is sent.
                Log.Error($"{Config.Name}分红未配置奖励：层数之和={sum}");
                return;
            }

            Log.Event($"{Config.Name}分红发放",
                $"活动({Name}/{ID}) " +
                $"战区前100层数之和={sum}，" +
                $"分红钻石={config.GetFirstBonus().Amount}，本服发放{records.Count}人");

            // Every record gets the same tier rewards, and the mail content shows the zone sum
            // rather than the player's own rank.
            foreach (RankRecord record in records)
            {
                Mail.Personal
                    .Create("Mail_AnniversaryCakeCampTitle", Mail.Localize("Mail_AnniversaryCakeCampContent", sum), null)
                    .SetAttach(config.GetBonusInfos(), Name)
                    .SetSendTime(time)
                    .Post(record.Guid);
            }
        }

        /// <summary>
        /// 由前100层数和获取分红配置, 配置中的奖励必然是钻石
        /// </summary>
        private ThemeConfig GetDividendConfig(long sum)
        {
            // Keeps the last row whose Cond is at most sum and stops at the first higher one, so
            // rows must be ordered by ascending Cond. With Cond 100, 500 and 1000 and a sum of
            // 700, the 500 row wins; a sum below 100 returns null.
            ThemeConfig result = null;
            var category = Config.GetCategory4<ThemeConfigCategory>();
            foreach (ThemeConfig config in category.Values)
            {
                if (config.Cond > sum)
                {
                    break;
                }

                result = config;
            }
            return result;
        }

        //查询前100层数和
        public async ETTask<DData> QueryDividend()
        {
            // Reads ranks 1 to 100 at the current rank date.
            var records = await QueryRecordsAsync(1, 100, RankDate);
            if (records == null || records.Length == 0)
            {
                // Long zeros keep the same value types as the non-empty reply.
                return new DData("sum", 0L, "bonus", 0L);
            }

            long sum = 0;
            foreach (var record in records)
            {
                sum += record.Score;
            }

            var config = GetDividendConfig(sum);
            // A sum below every tier reports a bonus of 0.
            long bonus = config != null ? config.GetFirstBonus().Amount : 0;
            return new DData("sum", sum, "bonus", bonus);
        }
    }
}
