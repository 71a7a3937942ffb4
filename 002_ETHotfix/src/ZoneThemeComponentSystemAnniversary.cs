/*
 * Answers the gateway's anniversary game and cake dividend requests for a zone. Join, score and
 * camp queries look up the ZTheme_AnniversaryGame handler by activity id and reply
 * Activity_Expired when none exists. The two balance messages read rank records page by page,
 * group them by the dist that each record's Guid belongs to, and post one reward message per dist.
 * Camp balance first ranks the four camps by total score, and cake balance first sums the top
 * scores.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class ZoneThemeComponentSystemAnniversary
    {
        public static async ETTask<DData> CMD_G2CS_ANNIVERSARY_GAME_JOIN(this ZoneThemeComponent self, DData args)
        {
            var handler = self.GetHandler<ZTheme_AnniversaryGame>(args.QueryInt("id"));
            if (handler == null)
                return ResponseUtil.CommonError("Activity_Expired");
            // The handler call is synchronous, so this await only completes at once and keeps the
            // method's async signature.
            await ETTask.CompletedTask;
            return handler.Assign(
                args.QueryInt("stage"),
                args.QueryString("guid"),
                args.QueryLong("power"));
        }


        public static async ETTask<DData> CMD_G2CS_ANNIVERSARY_GAME_SCORE(this ZoneThemeComponent self, DData args)
        {
            var handler = self.GetHandler<ZTheme_AnniversaryGame>(args.QueryInt("id"));
            if (handler == null)
                return ResponseUtil.CommonError("Activity_Expired");
            await ETTask.CompletedTask;
            return handler.AddScore(
                args.QueryInt("stage"),
                args.QueryInt("camp"),
                args.QueryLong("score"));
        }

        public static async ETTask<DData> CMD_G2CS_ANNIVERSARY_GAME_CAMPS(this ZoneThemeComponent self, DData args)
        {
            var handler = self.GetHandler<ZTheme_AnniversaryGame>(args.QueryInt("id"));
            if (handler == null)
                return ResponseUtil.CommonError("Activity_Expired");
            await ETTask.CompletedTask;
            return handler.GetCamps(args.QueryInt("stage"));
        }

        /// <summary>
        /// Page size for rank queries; a page shorter than this marks the last page.
        /// </summary>
        private const int PER_QUERY_COUNT = 800;
        /// <summary>
        /// Number of top ranks whose scores are summed for the dividend.
        /// </summary>
        private const int CAKE_DIVIDEND_TOP_COUNT = 100;
        private const ushort MSG_G2CS_ANNIVERSARY_GAME_RANK_REWARD = 7140;
        private const ushort MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_REWARD = 7141;

        // 排行榜结算：取 log 总分后算出各阵营名次，再把排行榜记录按 Guid 所属区拆开转发
        // 各区的排行奖励处理函数完成发放
        public static async ETTask MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE(this ZoneThemeComponent self,DData args)
        {
            var id = args.QueryInt("id");
            var rankType = args.QueryInt("rankType");
            var date = args.QueryLong("date");
            var time = args.QueryLong("time");
            var stage = args.QueryInt("stage");

            var handler = self.GetHandler<ZTheme_AnniversaryGame>(id);
            if (handler == null)
                return;
            var camps = handler.GetCampTotals(stage);

            // 按阵营名次排序：总分降序，总分相同阵营序靠前者排先，名次从1起
            var campRank = new int[5];
            // A camp's rank is 1 plus the number of camps that beat it. For example, totals 50,
            // 80, 50, 10 give ranks 2, 1, 3, 4: camp 3 ties camp 1 but ranks below it because camp
            // 1 comes first.
            for (var camp = 1; camp <= 4; camp++)
            {
                var rank = 1;
                for (var other = 1; other <= 4; other++)
                {
                    if (other == camp)
                        continue;
                    if (camps[other] > camps[camp] || (camps[other] == camps[camp] && other < camp))
                        rank++;
                }
                campRank[camp] = rank;
            }

            // 对每个阵营分别拉取该阵营排行榜记录
            for (var camp = 1; camp <= 4; camp++)
            {
                // Camps are dispatched one after another, each finishing its paged queries before
                // the next starts.
                await self.DispatchCampRank(id,rankType,camp, campRank[camp], date, time);
            }
        }
        
        private static async ETTask DispatchCampRank(this ETModel.ZoneThemeComponent self, int id, int rankType, int camp, int campRank, long rankDate, long time)
        {
            var dict = new Dictionary<int, List<RankRecord>>();
            int times = 0;
            while (true)
            {
                // Page n starts at rank n*800+1, so the second page covers ranks 801 to 1600.
                var records = await Api.Rank.QueryRecordsAsync(
                    rankType, ThemeExtension.GetAnniversaryGameRankSubType(id, camp),
                    times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
                if (records != null)
                {
                    foreach (var record in records)
                    {
                        // Records are grouped by the app id of their Guid, so each dist receives
                        // only its own players.
                        var distId = record.Guid.AppId();
                        if (!dict.TryGetValue(distId, out var records2))
                            dict.Add(distId, records2 = new List<RankRecord>());
                        records2.Add(record);
                    }
                }
                // A null page or a short page ends the loop. When the total is an exact multiple
                // of 800, one more query is made and comes back short or empty.
                if (records == null || records.Length < PER_QUERY_COUNT)
                    break;
                times++;
            }
            foreach (var kv in dict)
            {
                var distConfig = App.Config.CrossServer.GetDistById(kv.Key);
                // A dist id missing from the cross-server config is skipped without a log.
                if (distConfig == null)
                    continue;
                var msg = new DData("id", id, "camp", camp, "rank", campRank, "time", time, "list", kv.Value);
                // The post is not awaited, so delivery to each dist is not checked here.
                Api.Zone.PostDist(distConfig.DistId, MSG_G2CS_ANNIVERSARY_GAME_RANK_REWARD, msg);
            }
        }

        // 蛋糕分红结算：先取前若干名的层数之和，再把全部排行记录按 Guid 所属区拆开转发
        public static async ETTask MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE(this ZoneThemeComponent self, DData args)
        {
            var id = args.QueryInt("id");
            var date = args.QueryLong("date");
            var time = args.QueryLong("time");

            // The top ranks are read from rank 1, and their scores are summed into the pool size
            // sent to every dist.
            var topRecords = await self.QueryRankRecordsAsync(id, 1, CAKE_DIVIDEND_TOP_COUNT, date);
            // With no ranked players there is nothing to sum, so no dist receives a message.
            if (topRecords == null || topRecords.Length == 0)
                return;
            long sum = 0;
            foreach (var record in topRecords)
                sum += record.Score;

            var dict = new Dictionary<int, List<RankRecord>>();
            int times = 0;
            while (true)
            {
                var records = await self.QueryRankRecordsAsync(id, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, date);
                if (records != null)
                {
                    foreach (var record in records)
                    {
                        var distId = record.Guid.AppId();
                        if (!dict.TryGetValue(distId, out var records2))
                            dict.Add(distId, records2 = new List<RankRecord>());
                        records2.Add(record);
                    }
                }
                if (records == null || records.Length < PER_QUERY_COUNT)
                    break;
                times++;
            }
            foreach (var kv in dict)
            {
                var distConfig = App.Config.CrossServer.GetDistById(kv.Key);
                if (distConfig == null)
                {
                    Log.Error($"庆典蛋糕分红结算 活动{id} 找不到区组({kv.Key})，跳过{kv.Value.Count}名参与者");
                    continue;
                }
                // Every dist receives the same sum together with only its own records.
                var msg = new DData("id", id, "sum", sum, "time", time, "list", kv.Value);
                Api.Zone.PostDist(distConfig.DistId, MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_REWARD, msg);
            }
            Log.Event("庆典蛋糕分红结算",
                $"活动{id}战区前{CAKE_DIVIDEND_TOP_COUNT}层数之和={sum}，按{dict.Count}个区服回派发放" +
                $"[{DateMgr.Game.GetTimeDesc(date, "yyyyMMddHHmmss")}]");
        }

    }
}
