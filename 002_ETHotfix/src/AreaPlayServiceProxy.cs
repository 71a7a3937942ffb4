/*
 * Forwards rank operations from game servers to per-type rank handlers on an area server, and
 * sends settlement and rank-insert work back out to the game servers (dists). Each rank override
 * looks up a handler by type on the AreaRankComponent singleton, builds a sub type key from this
 * proxy and the caller's sub type, and delegates to it; a missing handler is logged and yields
 * false, 0 or null. ServerCommand methods unpack DData arguments and call AreaRankComponentSystem
 * directly. Settlement pages through rank records 1600 at a time, groups them by the app id taken
 * from each member guid, and sends each group to its dist. Outbound traffic uses
 * SendDist/SendDists for request-response and Post for one-way messages, both addressed by a dist
 * config's InnerIPPort.
 */
namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using ETModel;

    /// <summary>
    /// 区服务器代理
    /// </summary>
    public class AreaPlayServiceProxy: APlayServiceProxy
    {
        /// <summary>
        /// 单次查询的数据规模
        /// </summary>
        protected const int PER_RANK_QUERY_COUNT = 1600;

        /// <summary>
        /// 插入/更新排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        /// <returns>更新成功时为<c>true</c>，否则为<c>false</c></returns>
        public override async ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score,
            long rankDate = 0, long joinTime = 0)
        {
            // Every rank override starts with this lookup. The handler is chosen only by type from
            // the AreaRankComponent singleton, and all further work, including building the stored
            // sub type key, is done by that handler.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                // A type with no registered handler is logged and reported as false instead of
                // throwing, so the caller sees the same result as a failed insert.
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // The key the handler writes under comes from BuildSubType with this proxy and
            // subType, not from subType alone, so every method here must build it the same way to
            // reach the same rank.
            return await service.TryInsertAreaAsync(service.BuildSubType(this, subType),
                guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// 插入/更新排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="scores">排行成员对象Guid和其对应的分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        /// <returns>更新成功时为<c>true</c>，否则为<c>false</c></returns>
        public override async ETTask<bool> TryInsertAsync(int type, int subType,
            Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // A null or empty map counts as success before the handler lookup, so even an
            // unregistered type returns true when there is nothing to insert.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // Same flow as the single-member insert, but the whole int-score map goes to the
            // handler in one call.
            return await service.TryInsertAreaAsync(service.BuildSubType(this, subType),
                scores, rankDate, joinTime);
        }

        /// <summary>
        /// 插入/更新排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="scores">排行成员对象Guid和其对应的分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        /// <returns>更新成功时为<c>true</c>，否则为<c>false</c></returns>
        public override async ETTask<bool> TryInsertAsync(int type, int subType,
            Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Same early success on a null or empty map as the int overload; only the score width
            // differs.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // The long-score map is handed over unchanged; the handler's long overload is chosen
            // by the map's type.
            return await service.TryInsertAreaAsync(service.BuildSubType(this, subType),
                scores, rankDate, joinTime);
        }

        /// <summary>
        /// 插入/更新排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guids">排行成员对象Guid</param>
        /// <param name="scores">排行分数</param>
        /// <param name="joinTimes">排行时间</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <returns>更新成功时为<c>true</c>，否则为<c>false</c></returns>
        public override async ETTask<bool> TryInsertAsync(int type, int subType,
            IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Only scores is checked for emptiness; guids and joinTimes reach the handler as
            // given, and joinTimes defaults to null.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // The argument order differs from the other inserts: rankDate comes before the three
            // lists here.
            return await service.TryInsertAreaAsync(service.BuildSubType(this, subType),
                rankDate, guids, scores, joinTimes);
        }

        /// <summary>
        /// 增加排行积分
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        /// <returns>更新成功返回排行积分，否则返回为<c>0</c></returns>
        public override async ETTask<long> TryIncrementAsync(int type, int subType, string guid,
            long score, long rankDate = 0, long joinTime = 0)
        {
            // Increment uses the same handler lookup as insert; the result is the member's score
            // after the increment as reported by the handler.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                // 0 is the failure value for a missing handler, matching the documented failure
                // result of this method.
                return 0;
            }

            return await service.TryIncrementAreaAsync(service.BuildSubType(this, subType),
                guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// 删除排行中的数据
        /// </summary>
        /// <remarks>
        /// 要删除的排行对象所在的分区数据必须存在，并且要删除的排行成员对象必须存在
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <returns>成功删除返回<c>true</c>，否则返回<c>false</c>表示出错</returns>
        public override async ETTask<bool> DeleteAsync(int type, int subType, string guid,
            long rankDate = 0)
        {
            // Deletion targets one member guid inside the rank identified by type, built sub type
            // and rankDate.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                // A missing handler gives false, the same value the doc uses for a deletion error.
                return false;
            }

            return await service.DeleteAreaAsync(service.BuildSubType(this, subType), guid, rankDate);
        }

        /// <summary>
        /// 清空排行
        /// </summary>
        /// <remarks>
        /// 要清空的排行对象必须存在
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <returns>成功清除返回<c>true</c>，否则返回<c>false</c>表示出错</returns>
        public override async ETTask<bool> DropAsync(int type, int subType, long rankDate = 0)
        {
            // Dropping clears the whole rank for the given sub type and cycle, not a single
            // member.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // rankDate picks which cycle is cleared; 0 means the non-cyclic rank.
            return await service.DropAreaAsync(service.BuildSubType(this, subType), rankDate);
        }

        /// <summary>
        /// 获取排行对象的数据量
        /// </summary>
        /// <remarks>
        /// 要求排行对象必须是存在的，否则会返回0
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <returns>返回排行对象的数据量</returns>
        public override async ETTask<int> CountAsync(int type, int subType, long rankDate = 0)
        {
            // Counting needs only the rank identity; no member guid is involved.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                // A missing handler reports 0, the same value an absent or empty rank gives.
                return 0;
            }

            return await service.CountAreaAsync(service.BuildSubType(this, subType), rankDate);
        }

        /// <summary>
        /// 截取排行对象的指定量级数据
        /// </summary>
        /// <remarks>
        /// <paramref name="capacity"/>可以指定最大排行数据上限，超出的排行数据按排名从高到低排序后按照
        /// <paramref name="capacity"/>从高到低截取，超出部分的排行数据将会被清除
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="capacity">数据量</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <returns>返回截取之后的数据量</returns>
        public override async ETTask<int> TruncateAsync(int type, int subType, int capacity,
            long rankDate = 0)
        {
            // Truncation keeps the highest-ranked entries up to capacity and removes the rest, as
            // described in the remarks.
            var service = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (service == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            // capacity is passed unchanged; the returned number is the entry count left after
            // truncation.
            return await service.TruncateAreaAsync(service.BuildSubType(this, subType), capacity, rankDate);
        }

        /// <summary>
        /// 查询指定成员的排名和积分
        /// </summary>
        /// <remarks>
        /// <p>要查询的排行对象和成员对象必须存在，否则返回结果将会是<c>null</c></p>
        /// <p>得到的返回结果的类型由排行的类型决定</p>
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="withMember">为<c>true</c>时返回结果里携带成员信息</param>
        /// <returns>返回指定成员对象的排名/积分信息</returns>
        public override async ETTask<IRankEntry> QueryAsync(int type, int subType, string guid,
            long rankDate = 0, bool withMember = false)
        {
            var handler = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            // The key is built once and reused for both the query and ResolveAsync, so both calls
            // address the same rank.
            var rankSubType = handler.BuildSubType(this, subType);
            var entry = await handler.QueryAreaAsync(rankSubType, guid, rankDate, withMember);

            // Only a RankMember result is passed to ResolveAsync, and here that happens whether or
            // not withMember is set; the range queries below resolve only when withMember is true.
            // Null or other entry kinds pass through untouched.
            if (entry is RankMember member)
            {
                await handler.ResolveAsync(rankSubType, member);
            }

            return entry;
        }

        /// <summary>
        /// 查询指定名次的排名和积分
        /// </summary>
        /// <remarks>
        /// <p>要查询的排行对象必须存在，否则返回结果将会是<c>null</c></p>
        /// <p>得到的返回结果的类型由排行的类型决定</p>
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rank">排行名次</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="withMember">为<c>true</c>时返回结果里携带成员信息</param>
        /// <returns>返回指定排名的成员对象的排名/积分信息</returns>
        public override async ETTask<IRankEntry> QueryAsync(int type, int subType, int rank,
            long rankDate = 0, bool withMember = false)
        {
            var handler = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            var rankSubType = handler.BuildSubType(this, subType);
            var entry = await handler.QueryAreaAsync(rankSubType, rank, rankDate, withMember);
            // Same resolution rule as the guid query: a RankMember found at this rank is resolved
            // regardless of withMember.
            if (entry is RankMember member)
            {
                await handler.ResolveAsync(rankSubType, member);
            }

            return entry;
        }

        /// <summary>
        /// 查询指定名次区间的排名和积分
        /// </summary>
        /// <remarks>
        /// <p>要查询的排行对象必须存在，否则返回结果将会是<c>null</c></p>
        /// <p>得到的返回结果的类型由排行的类型决定</p>
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="from">指定名次区间的起始名次</param>
        /// <param name="count">排行榜数量</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="withMember">为<c>true</c>时返回结果里携带成员信息</param>
        /// <returns>返回指定排名区间的成员对象的排名/积分信息</returns>
        public override async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType,
            int from, int count, long rankDate = 0, bool withMember = false)
        {
            var handler = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            // from is a 1-based rank and count a length; start and stop become 0-based inclusive
            // bounds. Example: from=1, count=10 gives start 0, stop 9; from=11, count=5 gives
            // 10..14.
            int start = from - 1;
            // With count 0, stop ends up one below start, an empty range.
            int stop = start + count - 1;
            var rankSubType = handler.BuildSubType(this, subType);
            var list = await handler.QueryAreaAsync(rankSubType, start, stop, rankDate, withMember);
            // Resolution runs only when member info was asked for and a list came back; the list
            // is handed over as RankMember[], which the as-cast turns into null if it is another
            // type.
            if (withMember && list != null)
            {
                await handler.ResolveAsync(rankSubType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// 查询积分值在指定区间段的排名和积分
        /// </summary>
        /// <remarks>
        /// <p>要查询的排行对象必须存在，否则返回结果将会是<c>null</c></p>
        /// <p>得到的返回结果的类型由排行的类型决定</p>
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="from">指定积分区间的最低积分</param>
        /// <param name="to">指定积分区间的最高积分</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="withMember">为<c>true</c>时返回结果里携带成员信息</param>
        /// <returns>返回指定积分区间的成员对象的排名/积分信息</returns>
        public override async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType,
            long from, long to, long rankDate = 0, bool withMember = false)
        {
            var handler = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            var rankSubType = handler.BuildSubType(this, subType);
            // Unlike the rank-range query, the score bounds from and to are passed through without
            // any conversion.
            var list = await handler.QueryAreaByScoreAsync(rankSubType, from, to, rankDate, withMember);
            if (withMember && list != null)
            {
                await handler.ResolveAsync(rankSubType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// 查询指定成员的前后为指定数量的排名和积分
        /// </summary>
        /// <remarks>
        /// <p>要查询的排行对象和成员对象必须存在，否则返回结果将会是<c>null</c></p>
        /// <p>得到的返回结果的类型由排行的类型决定</p>
        /// <p>得到的返回结果的包含了制定的成员和其前<c>above</c>个排名，和后<c>below</c>个排名的积分数据</p>
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">指定的成员对象Guid</param>
        /// <param name="above">指定的排名上限</param>
        /// <param name="below">指定的排名下限</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="withMember">为<c>true</c>时返回结果里携带成员信息</param>
        /// <returns>返回指定成员对象制定范围的排行成员的排名/积分信息</returns>
        public override async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType,
            string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            var handler = AreaRankComponentSystem.Get(SingleComponent<AreaRankComponent>.Instance, type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            var rankSubType = handler.BuildSubType(this, subType);
            // above and below are forwarded as counts of neighbours on each side of the member; no
            // adjustment is made here.
            var list = await handler.QueryAreaAroundAsync(rankSubType, guid, above, below, rankDate, withMember);
            if (withMember && list != null)
            {
                await handler.ResolveAsync(rankSubType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// 执行排行结算
        /// </summary>
        /// <param name="type">排行类型</param>
        /// <param name="subType">排行子类型</param>
        /// <param name="rankDate">排行结束时间</param>
        /// <param name="time">排行内部结算时间</param>
        /// <param name="balanceType">排行
        /// 结算方式</param>
        public override async ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // times counts pages, count sums records across all pages, and dict groups the records
            // by the app id read from each member guid.
            var times = 0;
            var count = 0;
            var dict = new Dictionary<int, List<RankRecord>>();
            while (true)
            {
                // Page n asks for 1600 records starting at rank n*1600+1, so the queries start at
                // 1, 1601, 3201 and so on.
                var records = await QueryRecordsAsync(type, subType, times * PER_RANK_QUERY_COUNT + 1, PER_RANK_QUERY_COUNT, rankDate);
                if (records != null)
                {
                    // Records are grouped page by page, so only the grouped result, not the raw
                    // pages, is kept.
                    count += records.Length;
                    SplitDistRecords(dict, records);
                }

                // A null or short page ends the loop. With exactly 3200 records the third query,
                // starting at 3201, is the one whose short or null result stops it.
                if (records == null || records.Length < PER_RANK_QUERY_COUNT)
                {
                    break;
                }

                ++times;
            }

            // The total is logged before any sending and is written even when it is 0.
            Log.Event("大区排行结算", $"执行排行({Id}/{type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]，总人数：{count}");
            // With no records no dist is contacted at all.
            if (count > 0)
            {
                using (var task = MultiTask.Create())
                {
                    var serverConfigCategory = GameServerConfigCategory.Instance;
                    foreach (var kv in dict)
                    {
                        // The group key is the app id from the guids, looked up as a server
                        // config; the config's DistId, not the key, addresses the send.
                        var serverConfig = serverConfigCategory.Get(kv.Key);
                        if (serverConfig == null)
                        {
                            Log.Error($"{nameof(AreaRankComponent)}.{nameof(BalanceRankAsync)} of {Id}/{type}/{subType}" +
                                $" [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]" +
                                $" can't find game server {kv.Key}");
                            // A group whose app id has no config is logged and left out of
                            // settlement; the other groups still go out.
                            continue;
                        }

                        // Each group goes to the private overload with its own record list, so a
                        // failure for one dist is only logged and does not stop the others.
                        task.Add(BalanceRankToAsync(serverConfig.DistId, type, subType, rankDate, time, kv.Value, balanceType));
                    }

                    // Waits for every per-dist settlement before the using block disposes the task
                    // set.
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// 执行排行结算
        /// </summary>
        /// <param name="distId">结算分区</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="balanceType">排行结算方式</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask BalanceRankToAsync(int distId, int type, long rankDate, long time, int balanceType = 0)
        {
            // Convenience form that settles the rank with sub type 0.
            return BalanceRankToAsync(distId, type, 0, rankDate, time, balanceType);
        }

        /// <summary>
        /// 执行排行结算
        /// </summary>
        /// <param name="distId">结算分区</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="balanceType">排行结算方式</param>
        public async ETTask BalanceRankToAsync(int distId, int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // This path settles one dist: it resolves the dist's config first and then reads the
            // whole rank again to pick out that dist's members.
            var gameServerConfig = GameServerConfigCategory.Instance.GetDist(distId);
            if (gameServerConfig == null)
            {
                Log.Error($"{nameof(AreaRankComponent)}.{nameof(BalanceRankToAsync)} not find dist({distId}) of" +
                    $" rank({Id}/{type}/{subType})");
                // An unknown dist id is logged and nothing is sent.
                return;
            }

            var times = 0;
            // The config's Id is compared with the app id decoded from each guid, the same key
            // BalanceRankAsync groups by.
            var appId = gameServerConfig.Id;
            var records = new List<RankRecord>();
            while (true)
            {
                // Same paging as BalanceRankAsync: 1600 records per query starting at rank
                // times*1600+1.
                var tempRecords = await QueryRecordsAsync(type, subType, times * PER_RANK_QUERY_COUNT + 1, PER_RANK_QUERY_COUNT, rankDate);
                if (tempRecords != null)
                {
                    // Filtering happens page by page, so records holds only this dist's members,
                    // in the order the pages return them.
                    CollectAppRecords(records, tempRecords, appId);
                }

                if (tempRecords == null || tempRecords.Length < PER_RANK_QUERY_COUNT)
                {
                    break;
                }

                ++times;
            }

            // Even an empty list is passed on; the private overload logs the skip.
            await BalanceRankToAsync(distId, type, subType, rankDate, time, records, balanceType);
        }

        /// <summary>
        /// 发送排行榜缓存数据到分区
        /// </summary>
        /// <param name="distId">分区ID</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="records">排行数据</param>
        /// <param name="balanceType">排行结算方式</param>
        private async ETTask BalanceRankToAsync(int distId, int type, int subType, long rankDate, long time, List<RankRecord> records, int balanceType = 0)
        {
            // An empty record list logs a skip entry and sends no request.
            var n = records.Count;
            if (n == 0)
            {
                LogAreaBalance(Id, distId, type, subType, rankDate, time, balanceType, $"跳过，总人数为：{n}");
                return;
            }

            // A start entry is logged before sending, followed by a success or failure entry once
            // the reply arrives.
            LogAreaBalance(Id, distId, type, subType, rankDate, time, balanceType, $"开始，总人数为：{n}");
            // The capacity 7 matches the seven keys set below.
            var args = new DData(7);
            args.Set("id", Id);
            args.Set("type", type);
            args.Set("stype", subType);
            args.Set("date", rankDate);
            args.Set("time", time);
            args.Set("list", records);
            args.Set("bonus", balanceType);
            // Command 10018 carries the area Id, rank identity, cycle, time, record list and
            // balance type to the dist; the reply is judged by ErrType.IsSuccess.
            var result = await SendDist(distId, 10018, args);
            if (ErrType.IsSuccess(result))
            {
                LogAreaBalance(Id, distId, type, subType, rankDate, time, balanceType, $"成功");
                return;
            }

            // A failed reply is logged with the whole result text for diagnosis.
            LogAreaBalance(Id, distId, type, subType, rankDate, time, balanceType, $"失败：{result}");
        }

        /// <summary>
        /// 执行游戏服排行结算
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="bonusTime">奖励发放时间</param>
        /// <param name="balanceType">游戏服排行结算方式</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask BalanceDistsRankAsync(int type, long rankDate, long bonusTime, int balanceType = 0)
        {
            // Convenience form that settles every dist's own rank with sub type 0.
            return BalanceDistsRankAsync(type, 0, rankDate, bonusTime, balanceType);
        }

        /// <summary>
        /// 执行游戏服排行结算
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="bonusTime">奖励发放时间</param>
        /// <param name="balanceType">游戏服排行结算方式</param>
        public async ETTask BalanceDistsRankAsync(int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // One request per key in Config.DistKeys is collected and all are awaited together; no
            // record list is sent, only the rank identity and times.
            using (var task = MultiTask.Create())
            {
                foreach (var distId in Config.DistKeys)
                {
                    task.Add(BalanceDistRankAsync(distId, type, subType, rankDate, bonusTime,
                        balanceType));
                }

                await task.Run();
            }
        }

        /// <summary>
        /// 游戏服排行结算
        /// </summary>
        /// <param name="distId">执行结算的区服</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="bonusTime">奖励发放时间</param>
        /// <param name="balanceType">游戏服排行结算方式</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask BalanceDistRankAsync(int distId, int type, long rankDate, long bonusTime, int balanceType = 0)
        {
            // Convenience form for a single dist with sub type 0.
            return BalanceDistRankAsync(distId, type, 0, rankDate, bonusTime, balanceType);
        }

        /// <summary>
        /// 游戏服排行结算
        /// </summary>
        /// <param name="distId">执行结算的区服</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="bonusTime">奖励发放时间</param>
        /// <param name="balanceType">排行结算方式</param>
        public async ETTask BalanceDistRankAsync(int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // The capacity 5 matches the five keys set below.
            var args = new DData(5);
            args.Set("type", type);
            args.Set("stype", subType);
            args.Set("date", rankDate);
            args.Set("time", bonusTime);
            args.Set("bonus", balanceType);
            // Command 10019 goes to the given dist; unlike area settlement, the log for it carries
            // no area Id.
            var result = await SendDist(distId, 10019, args);
            if (ErrType.IsSuccess(result))
            {
                LogDistBalance(distId, type, subType, rankDate, bonusTime, $"成功");
                return;
            }

            LogDistBalance(distId, type, subType, rankDate, bonusTime, $"失败：{result}");
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <remarks>
        /// <paramref name="joinTime"/>可以指定为<c>0</c>，此时表示的是排行变更时间按照当前的
        /// 时间进行记录，结合<paramref name="rankDate"/>指定时间戳数据可以实现对排行按照倒数
        /// 时间进行反向的限时排行特性
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        public async ETTask TryInsertDistRankAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // The capacity 6 matches the six keys set below; a joinTime of 0 is forwarded as is.
            var args = new DData(6);
            args.Set("type", type);
            args.Set("stype", subType);
            args.Set("guid", guid);
            args.Set("score", score);
            args.Set("date", rankDate);
            args.Set("time", joinTime);
            // The target dist is chosen by the member guid through the string overload of
            // SendDist, not by an explicit dist id.
            var result = await SendDist(guid, 10020, args);
            // Only failures are logged; a successful insert leaves no trace.
            if (!ErrType.IsSuccess(result))
            {
                Log.Event("游戏服排行插入", $"排行({Id}/{type}/{subType}/{guid}/{score})插入[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(joinTime, "yyyyMMddHHmmss")}]失败：{result}.");
            }
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask TryInsertDistRankAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Convenience form with sub type 0.
            return TryInsertDistRankAsync(type, 0, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsertDistRank(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Coroutine starts the async insert without awaiting it, so the caller gets no result
            // and failures appear only in the log.
            TryInsertDistRankAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="guid">排行成员对象Guid</param>
        /// <param name="score">排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsertDistRank(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget form with sub type 0.
            TryInsertDistRankAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <remarks>
        /// <paramref name="joinTime"/>可以指定为<c>0</c>，此时表示的是排行变更时间按照当前的
        /// 时间进行记录，结合<paramref name="rankDate"/>指定时间戳数据可以实现对排行按照倒数
        /// 时间进行反向的限时排行特性
        /// </remarks>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="datas">排行成员对象Guid和其对应的排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        public async ETTask TryInsertDistRankAsync(int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
        {
            // An empty map returns at once without touching configs or sending anything.
            if (datas.Count == 0)
            {
                return;
            }

            using (var task = MultiTask.Create())
            {
                var serverConfigCategory = GameServerConfigCategory.Instance;
                foreach (var kv in datas)
                {
                    // Each outer key is looked up as a server config in the same way
                    // BalanceRankAsync looks up its groups; the config's DistId addresses the
                    // batch.
                    var serverConfig = serverConfigCategory.Get(kv.Key);
                    if (serverConfig == null)
                    {
                        Log.Error($"{nameof(AreaRankComponent)}.{nameof(TryInsertDistRankAsync)} of {Id}/{type}/{subType}" +
                            $" [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(joinTime, "yyyyMMddHHmmss")}]" +
                            $" can't find game server {kv.Key}");
                        // A key with no config is logged and that group skipped; the rest are
                        // still sent.
                        continue;
                    }

                    // Each group becomes one command 10021 request carrying all of its
                    // guid-to-score entries.
                    task.Add(InsertDistRankBatchAsync(serverConfig.DistId, type, subType, kv.Value, rankDate, joinTime));
                }

                // All batch inserts are awaited together before the task set is disposed.
                await task.Run();
            }
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="datas">排行成员对象Guid和其对应的排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask TryInsertDistRankAsync(int type, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
        {
            // Convenience form with sub type 0.
            return TryInsertDistRankAsync(type, 0, datas, rankDate, joinTime);
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="datas">排行成员对象Guid和其对应的排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsertDistRank(int type, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget form with sub type 0; the caller gets no result.
            TryInsertDistRankAsync(type, 0, datas, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 插入/更新游戏服排行
        /// </summary>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="datas">排行成员对象Guid和其对应的排行分数</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="joinTime">排行时间，0表示按当前时间计算</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsertDistRank(int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget form that keeps the given sub type.
            TryInsertDistRankAsync(type, subType, datas, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 插入/更新排行
        /// </summary>
        [ServerCommand(10006)]
        public async ETTask<DData> CMD_G2AS_RANK_INSERT(DData args)
        {
            // Missing keys fall back to 0 or null. These commands call AreaRankComponentSystem
            // directly instead of going through this proxy's overrides.
            var succ = await AreaRankComponentSystem.TryInsertAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryString("guid", null),
                args.QueryLong("score", 0L), args.QueryLong("date", 0L), args.QueryLong("time", 0L));
            // The reply carries only the "succ" flag.
            return new DData("succ", succ);
        }

        /// <summary>
        /// 批量插入/更新排行
        /// </summary>
        [ServerCommand(10007)]
        public async ETTask<DData> CMD_G2AS_RANK_INSERT_BATCH(DData args)
        {
            // succ starts as true but is overwritten by whichever branch runs.
            var succ = true;
            // The "up" flag picks the score width: true reads "scores" as a long map, false as an
            // int map; the as-cast gives null if the stored object is the other type.
            if (args.QueryBoolean("up", false))
            {
                succ = await AreaRankComponentSystem.TryInsertAsync(SingleComponent<AreaRankComponent>.Instance,
                    args.QueryInt("type", 0), args.QueryInt("stype", 0), args.Query("scores") as Dictionary<string, long>,
                    args.QueryLong("date", 0L), args.QueryLong("time", 0L));
            }
            else
            {
                succ = await AreaRankComponentSystem.TryInsertAsync(SingleComponent<AreaRankComponent>.Instance,
                    args.QueryInt("type", 0), args.QueryInt("stype", 0), args.Query("scores") as Dictionary<string, int>,
                    args.QueryLong("date", 0L), args.QueryLong("time", 0L));
            }

            return new DData("succ", succ);
        }

        /// <summary>
        /// 批量插入/更新排行
        /// </summary>
        [ServerCommand(10008)]
        public async ETTask<DData> CMD_G2AS_RANK_INSERT_BATCH2(DData args)
        {
            // The three lists are read independently; "times" may be absent, giving null join
            // times.
            var succ = await AreaRankComponentSystem.TryInsertAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.Query("guids") as IList<string>,
                args.Query("scores") as IList<int>, args.Query("times") as IList<int>,
                args.QueryLong("date", 0L));
            return new DData("succ", succ);
        }

        /// <summary>
        /// 增加排行积分
        /// </summary>
        [ServerCommand(10009)]
        public async ETTask<DData> CMD_G2AS_RANK_INCREMENT(DData args)
        {
            // The reply carries the resulting score under "score".
            var score = await AreaRankComponentSystem.TryIncrementAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryString("guid", null),
                args.QueryLong("score", 0L), args.QueryLong("date", 0L), args.QueryLong("time", 0L));
            return new DData("score", score);
        }

        /// <summary>
        /// 删除排行成员对象
        /// </summary>
        [ServerCommand(10010)]
        public async ETTask<DData> CMD_G2AS_RANK_DELETE(DData args)
        {
            // Deletion needs the member guid; a missing "guid" key becomes null.
            var succ = await AreaRankComponentSystem.DeleteAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryString("guid", null),
                args.QueryLong("date", 0L));
            return new DData("succ", succ);
        }

        /// <summary>
        /// 清除排行
        /// </summary>
        [ServerCommand(10011)]
        public async ETTask<DData> CMD_G2AS_RANK_DROP(DData args)
        {
            // Dropping takes only the rank identity and cycle from the request.
            var succ = await AreaRankComponentSystem.DropAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryLong("date", 0L));
            return new DData("succ", succ);
        }

        /// <summary>
        /// 求出排行数据量
        /// </summary>
        [ServerCommand(10012)]
        public async ETTask<DData> CMD_G2AS_RANK_COUNT(DData args)
        {
            // The reply carries the entry count under "count".
            var count = await AreaRankComponentSystem.CountAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryLong("date", 0L));
            return new DData("count", count);
        }

        /// <summary>
        /// 截取排行数据
        /// </summary>
        [ServerCommand(10022)]
        public async ETTask<DData> CMD_G2AS_RANK_TRUNCATE(DData args)
        {
            // The "count" key is read as the capacity in the request and returned as the remaining
            // entry count in the reply.
            var count = await AreaRankComponentSystem.TruncateAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryInt("count", 0),
                args.QueryLong("date", 0L));
            return new DData("count", count);
        }

        /// <summary>
        /// 直接添加排行对象数据
        /// </summary>
        [ServerCommand(10023)]
        public async ETTask<DData> CMD_G2AS_RANK_INSERT_RAW(DData args)
        {
            // Raw entries arrive as a guid-to-double map; the reply's "count" is whatever the raw
            // insert returns.
            var count = await AreaRankComponentSystem.InsertRawAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.Query("scores") as IDictionary<string, double>,
                args.QueryLong("date", 0L));
            return new DData("count", count);
        }

        /// <summary>
        /// 直接获取排行对象数据
        /// </summary>
        [ServerCommand(10024)]
        public async ETTask<DData> CMD_G2AS_RANK_GET_RAW(DData args)
        {
            // from and count are forwarded as given, without the rank conversion used by the range
            // command.
            var datas = await AreaRankComponentSystem.GetRawAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryInt("from", 0),
                args.QueryInt("count", 0), args.QueryLong("date", 0L));
            return new DData("datas", datas);
        }

        /// <summary>
        /// 指定成员对象查询排行数据
        /// </summary>
        [ServerCommand(10013)]
        public async ETTask<DData> CMD_G2AS_RANK_QUERY(DData args)
        {
            // The "member" flag becomes withMember for the query.
            var entry = await AreaRankComponentSystem.QueryAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryString("guid", null),
                args.QueryLong("date", 0L), args.QueryBoolean("member", false));
            return new DData("entry", entry);
        }

        /// <summary>
        /// 指定名次查询排行数据
        /// </summary>
        [ServerCommand(10014)]
        public async ETTask<DData> CMD_G2AS_RANK_QUERY_INDEX(DData args)
        {
            // The "rank" key selects the position; missing means 0.
            var entry = await AreaRankComponentSystem.QueryAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryInt("rank", 0),
                args.QueryLong("date", 0L), args.QueryBoolean("member", false));
            return new DData("entry", entry);
        }

        /// <summary>
        /// 指定范围排名查询排行数据
        /// </summary>
        [ServerCommand(10015)]
        public async ETTask<DData> CMD_G2AS_RANK_QUERY_RANGE(DData args)
        {
            // from and to are read as 0-based inclusive positions and turned into a 1-based start
            // and a count of to - from + 1. Example: from=0, to=9 gives start 1, count 10;
            // from=10, to=19 gives start 11, count 10.
            var start = args.QueryInt("from", 0) + 1;
            var count = args.QueryInt("to", 0) + 2 - start;
            var list = await AreaRankComponentSystem.QueryRangeAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), start, count,
                args.QueryLong("date", 0L), args.QueryBoolean("member", false));
            return new DData("list", list);
        }

        /// <summary>
        /// 指定范围积分值查询排行数据
        /// </summary>
        [ServerCommand(10016)]
        public async ETTask<DData> CMD_G2AS_RANK_QUERY_RANGE_BY_SCORE(DData args)
        {
            // Score bounds are read as longs and forwarded without conversion.
            var list = await AreaRankComponentSystem.QueryByScoreAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryLong("from", 0L),
                args.QueryLong("to", 0L), args.QueryLong("date", 0L),
                args.QueryBoolean("member", false));
            return new DData("list", list);
        }

        /// <summary>
        /// 获取指定成员排名上下的其他成员
        /// </summary>
        [ServerCommand(10025)]
        public async ETTask<DData> CMD_G2AS_RANK_QUERY_AROUND(DData args)
        {
            // The request's "from" and "to" keys are passed as the above and below neighbour
            // counts.
            var list = await AreaRankComponentSystem.QueryAroundAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryString("guid", null),
                args.QueryInt("from", 0), args.QueryInt("to", 0), args.QueryLong("date", 0L),
                args.QueryBoolean("member", false));
            return new DData("list", list);
        }

        /// <summary>
        /// 获取排行，按名次顺序返回排行
        /// </summary>
        [ServerCommand(10017)]
        public ETTask<DData> CMD_G2AS_RANK_QUERY_TOP(DData args)
        {
            // The handler builds the reply DData itself, so the task is returned directly; "me"
            // carries the caller's guid.
            return AreaRankComponentSystem.QueryRangeAsync(SingleComponent<AreaRankComponent>.Instance,
                args.QueryInt("type", 0), args.QueryInt("stype", 0), args.QueryInt("from", 0),
                args.QueryInt("count", 0), args.QueryString("me", null),
                args.QueryLong("date", 0L));
        }

        /// <summary>
        /// 向指定分区发送服务器请求
        /// </summary>
        /// <param name="distId">分区ID</param>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <returns>异步接口返回完整的响应数据</returns>
        public override async ETTask<DData> SendDist(int distId, ushort msgId, DData args)
        {
            // A dist that has not joined this service gets an error reply without any network
            // call.
            if (!Config.IsDistJoin(distId))
            {
                return ResponseUtil.CommonError("Server_Join_Area_Error");
            }

            // In the format string {1} is the dist and {2} the command name, matching the argument
            // order after it.
            Tracer.Area.Trace("Area service({0}) send command({2}) to dist {1}, with args: {3}",
                Id, distId, GetInvokerName(msgId), args);
            var gameServerConfig = Config.GetDist(distId);
            // args are serialized to bytes here; Send turns every outcome, including failures,
            // into a DData, so this method returns a reply rather than throwing.
            var result = await Send(gameServerConfig.InnerIPPort, msgId,
                args.ToBytes());
            return result;
        }

        /// <summary>
        /// 向所有分区发出请求
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <param name="skip">跳过的分区数</param>
        /// <returns>异步返回各个分区的返回数据</returns>
        public override async ETTask<Dictionary<int, DData>> SendDists(ushort msgId,
            DData args, int skip = 0)
        {
            // Without config the result is an empty dictionary and nothing is sent.
            if (Config.IsNull)
            {
                return new Dictionary<int, DData>();
            }

            Tracer.Area.Trace("Area service({0}) send batch command({1}), with args: {2}",
                Id, GetInvokerName(msgId), args);
            // The arguments are serialized once and the same byte array is shared by every dist's
            // request.
            var buffer = args.ToBytes();
            var configs = Config.DistConfigs;
            // results is shared by all the per-dist tasks; each writes its reply under its DistId,
            // and the dictionary is returned only after all of them finish.
            var results = new Dictionary<int, DData>(configs.Count);
            using (var task = MultiTask.Create())
            {
                foreach (var config in configs)
                {
                    task.Add(SendToDistAsync(config, results, msgId, buffer));
                }

                await task.Run();
            }

            return results;
        }

        /// <summary>
        /// 向指定分区发送投递消息
        /// </summary>
        /// <param name="distId">分区ID</param>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        public override void PostDist(int distId, ushort msgId, DData args)
        {
            // Unlike SendDist, an unjoined dist yields no error value: the message is logged and
            // dropped.
            if (!Config.IsDistJoin(distId))
            {
                Log.Error($"区组{distId}尚未加入服务({Service}/{Id})，发送消息{GetInvokerName(msgId)}，参数：{args}");
                return;
            }

            Tracer.Area.Trace("Area service({0}) post message({2}) to dist {1}, with args: {3}",
                Id, distId, GetInvokerName(msgId), args);
            var gameServerConfig = Config.GetDist(distId);
            // One-way send: no reply is awaited and no result is returned.
            Post(gameServerConfig.InnerIPPort, msgId, args);
        }

        /// <summary>
        /// 向所有分区发送投递消息
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <param name="skip">跳过的分区数</param>
        public override void PostDists(ushort msgId, DData args, int skip = 0)
        {
            if (Config.IsNull)
            {
                return;
            }

            Tracer.Area.Trace("Area service({0}) post batch message({1}), with args: {2}",
                Id, GetInvokerName(msgId), args);
            // The message is built once and the same instance is posted to every dist config.
            var message = BuildMessage(msgId, args);
            foreach (var config in Config.DistConfigs)
            {
                Post(config.InnerIPPort, message);
            }
        }

        /// <summary>
        /// 向符合条件的所有分区发送投递消息
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <param name="selector">选择器</param>
        public void PostDists(ushort msgId, DData args, Func<GameServerConfig, bool> selector)
        {
            if (Config.IsNull)
            {
                return;
            }

            Tracer.Area.Trace("Area service({0}) post batch2 message({1}), with args: {2}",
                Id, GetInvokerName(msgId), args);
            var message = BuildMessage(msgId, args);
            foreach (var config in Config.DistConfigs)
            {
                // The selector decides per config; the message is built even if no config is
                // selected.
                if (selector(config))
                {
                    Post(config.InnerIPPort, message);
                }
            }
        }

        /// <summary>
        /// 向符合条件的所有分区发送投递消息
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <param name="state">状态</param>
        /// <param name="selector">选择器</param>
        public void PostDists<T>(ushort msgId, DData args, T state, Func<T, GameServerConfig, bool> selector)
        {
            if (Config.IsNull)
            {
                return;
            }

            Tracer.Area.Trace("Area service({0}) post batch3 message({1}), with args: {2}",
                Id, GetInvokerName(msgId), args);
            // state is passed to the selector on each call, letting the selector take context
            // without capturing it.
            var message = BuildMessage(msgId, args);
            foreach (var config in Config.DistConfigs)
            {
                if (selector(state, config))
                {
                    Post(config.InnerIPPort, message);
                }
            }
        }

        /// <summary>
        /// 发起远程请求
        /// </summary>
        private async ETTask<DData> Send(System.Net.IPEndPoint innerIPPort, ushort msgId,
            byte[] args)
        {
            try
            {
                // A session is obtained from App for the target endpoint on every call.
                var session = App.GetSession(innerIPPort);
                var response = await session.Call(new GameServiceRequest
                {
                    Service = Id,
                    MsgId = msgId,
                    Data = args
                }, false);
                // Any nonzero Error in the response becomes a generic Server_Error reply, and the
                // response payload is discarded.
                if (response.Error != 0)
                {
                    return ResponseUtil.CommonError("Server_Error");
                }

                // A successful response is read as InnerResponse and its Data bytes are decoded
                // back into a DData.
                var data = DData.FromBytes((response as InnerResponse).Data);
                return data;
            }
            catch (RpcException ex)
            {
                Log.Warning($"Send {GetInvokerName(msgId)} error:\n {ex}");
                // RpcException codes split on 100000: a code of 100000 or less maps to
                // Server_Connect_Fail, and 100001 or more maps to Server_Error.
                var errType = ex.Error <= 100000
                    ? "Server_Connect_Fail"
                    : "Server_Error";
                return ResponseUtil.CommonError(errType);
            }
            catch (Exception e)
            {
                // Any other exception is logged as an error and turned into Server_Error, so no
                // exception escapes Send.
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// 创建消息实例
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private GameServiceMessage BuildMessage(ushort msgId, DData args)
        {
            // The arguments are serialized when the message is built, so later changes to args do
            // not affect it.
            return new GameServiceMessage() {Service = Id, MsgId = msgId, Data = args.ToBytes()};
        }

        /// <summary>
        /// 向服务接口发送消息
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Post(System.Net.IPEndPoint innerIPPort, ushort msgId, DData args)
        {
            // Builds a fresh message for this single endpoint, unlike PostDists, which shares one
            // message across dists.
            Post(innerIPPort, BuildMessage(msgId, args));
        }

        /// <summary>
        /// 向服务接口发送消息
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Post(System.Net.IPEndPoint innerIPPort, IMessage message)
        {
            // Static because it uses only the endpoint and the prebuilt message, no proxy state.
            Session session = App.GetSession(innerIPPort);
            session.Send(message, false);
        }

        /// <summary>
        /// 向大区发送请求
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        /// <returns>异步接口返回完整的响应数据</returns>
        public override ETTask<DData> SendArea(ushort msgId, DData args)
        {
            // Calling SendArea on this proxy throws NotSupportedException; only dist-bound traffic
            // is handled here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 向大区发送投递消息
        /// </summary>
        /// <param name="msgId">信令数值 <seealso cref="CmdIds"/></param>
        /// <param name="args">接口参数数据</param>
        public override void PostArea(ushort msgId, DData args)
        {
            // PostArea throws NotSupportedException in the same way as SendArea.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 对排行数据库查询到的排行数据按分区进行分割
        /// </summary>
        /// <param name="result">结果集</param>
        /// <param name="records">待分割的排行数据</param>
        internal static void SplitDistRecords(Dictionary<int, List<RankRecord>> result, RankRecord[] records)
        {
            foreach (var record in records)
            {
                // Each record is filed under the app id decoded from its guid by RadixHelper, the
                // key BalanceRankAsync later looks up as a server config.
                CollectionHelper.Add(result, RadixHelper.AppId(record.Guid), record);
            }
        }

        /// <summary>
        /// 按照分区提取指定的排行数据
        /// </summary>
        /// <param name="result">返回的待筛选数据</param>
        /// <param name="records">查询的记录数据</param>
        /// <param name="appId">指定的分区</param>
        internal static void CollectAppRecords(List<RankRecord> result, RankRecord[] records, int appId)
        {
            foreach (var record in records)
            {
                // Keeps only the records whose guid decodes to the given app id, preserving their
                // order within records.
                if (RadixHelper.AppId(record.Guid) == appId)
                {
                    result.Add(record);
                }
            }
        }

        /// <summary>
        /// 记录排行结算已到分区里其中一个的过程数据
        /// </summary>
        /// <param name="id">大区ID</param>
        /// <param name="distId">分区ID</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="balanceType">排行结算方式</param>
        /// <param name="desc">描述消息</param>
        internal static void LogAreaBalance(int id, int distId, int type, int subType, long rankDate, long time, int balanceType, string desc)
        {
            // The area settlement log includes the area id and balance type along with the dist
            // and both formatted times.
            Log.Event("大区排行结算", $"区服({distId})进行排行({id}/{type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        }

        /// <summary>
        /// 记录排行结算已到分区里其中一个的过程数据
        /// </summary>
        /// <param name="distId">分区ID</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="desc">描述消息</param>
        internal static void LogDistBalance(int distId, int type, int subType, long rankDate, long time, string desc)
        {
            // The dist settlement log has no area id or balance type, only the dist, rank identity
            // and times.
            Log.Event("游戏服排行结算", $"区服({distId})进行排行({type}/{subType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        }

        /// <summary>
        /// 游戏服排行插入
        /// </summary>
        private async ETTask InsertDistRankBatchAsync(int dist, int type, int subType, Dictionary<string, int> datas, long rankDate, long joinTime)
        {
            // The capacity 5 matches the five keys set below.
            var args = new DData(5);
            args.Set("type", type);
            args.Set("stype", subType);
            args.Set("datas", datas);
            args.Set("date", rankDate);
            args.Set("time", joinTime);
            // Command 10021 sends the whole guid-to-score map for this dist in one request.
            var result = await SendDist(dist, 10021, args);
            if (!ErrType.IsSuccess(result))
            {
                // Only a success or failure word is logged, without the reply's content.
                LogDistInsert(Id, dist, type, subType, rankDate, joinTime, "失败");
            }
            else
            {
                LogDistInsert(Id, dist, type, subType, rankDate, joinTime, "成功");
            }
        }

        /// <summary>
        /// 记录排行插入分区里其中一个的过程数据
        /// </summary>
        /// <param name="id">大区ID</param>
        /// <param name="distId">分区ID</param>
        /// <param name="type">排行数据类型</param>
        /// <param name="subType">排行数据类型的子类型</param>
        /// <param name="rankDate">排行数据隶属的循环周期，为0时表示无周期性</param>
        /// <param name="time">奖励发放时间</param>
        /// <param name="desc">描述消息</param>
        internal static void LogDistInsert(int id, int distId, int type, int subType, long rankDate, long time, string desc)
        {
            // Logs one dist's batch insert with the area id, rank identity and formatted times.
            Log.Event("游戏服排行插入", $"区服({distId})进行排行({id}/{type}/{subType})插入[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        }

        /// <summary>
        /// 从某个游戏服发送请求
        /// </summary>
        private async ETTask SendToDistAsync(GameServerConfig config, Dictionary<int, DData> result, ushort msgId, byte[] data)
        {
            // Send catches its own exceptions, so a reply, possibly an error reply, is always
            // available to store.
            var r = await Send(config.InnerIPPort,
                msgId, data);
            // Each dist's reply, including error replies, lands in the shared dictionary under its
            // DistId.
            result[config.DistId] = r;
        }
    }
}
