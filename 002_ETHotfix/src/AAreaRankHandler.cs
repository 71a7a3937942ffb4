/*
 * Keeps area-wide leaderboards on the "Region" Redis connection, with each board addressed by
 * TOPKEY(subType, rankDate). Two groups of methods share that model. The *Area* methods call the
 * base class's key-based helpers on Redis directly and pass scores through BuildSortValue before
 * storing them. For score-range queries, the lower bound is encoded with join time 0 and the upper
 * bound with join time 1. The overrides of the base operations do no Redis work: each packs its
 * arguments into a DData, sends it under a numeric request code through the proxy from
 * GetServiceProxy, and reads one field of the reply. Subclasses supply Service, Type, the period
 * and any custom score encoding.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public abstract class AAreaRankHandler : ARankHandler, IAreaRankHandler
    {
        protected override int RankKind => 3;

        /// <summary>
        /// Service id used by GetServiceProxy. A value of 0 means the caller's subType is used as
        /// the service id.
        /// </summary>
        protected abstract int Service { get; }

        /// <summary>
        /// Looked up through GetConnection on every access. All of the Area methods read and write
        /// through this connection.
        /// </summary>
        public override RedisProxyComponent Redis => ETModel.Redis.GetConnection("Region");

        /// <summary>
        /// 计算排行榜总人数
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> CountAreaAsync(int subType, long rankDate)
            => CountAsync(TOPKEY(subType, rankDate));
        /// <summary>
        /// 删除排行
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DeleteAreaAsync(int subType, string guid, long rankDate)
            => DeleteAsync(TOPKEY(subType, rankDate), guid);
        /// <summary>
        /// 释放某个日期排行榜
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DropAreaAsync(int subType, long rankDate)
            => DropAsync(TOPKEY(subType, rankDate));

        /// <summary>
        /// 截断超过容量的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> TruncateAreaAsync(int subType, int capacity, long rankDate) 
            => TruncateAsync(TOPKEY(subType, rankDate), capacity);

        /// <summary>
        /// 查询某个排名
        /// </summary>
        /// <param name="rank">从零</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAreaAsync(int subType, int rank, long rankDate, bool withMember)
            => QueryAsync(TOPKEY(subType, rankDate), subType, rank, withMember);
        /// <summary>
        /// 查询自己排名
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAreaAsync(int subType,string guid, long rankDate, bool withMember)
            => QueryAsync(TOPKEY(subType, rankDate), subType, guid, withMember);
        /// <summary>
        /// 查询排名范围(用于查询100排名最大的)
        /// </summary>
        /// <param name="from">从0数起</param>
        /// <param name="to">从0数起</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryAreaAsync(int subType, int from, int to, long rankDate, bool withMember)
            => QueryAsync(TOPKEY(subType, rankDate), subType, from, to, withMember);
        /// <summary>
        /// 只返回时间丢失精度
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryAreaByScoreAsync(int subType, long from, long to, long rankDate, bool withMember)
             => QueryByScoreAsync(TOPKEY(subType, rankDate), subType, BuildSortValue(subType, from, 0), BuildSortValue(subType, to, 1), withMember);

        /// <summary>
        /// 查询指定玩家上下名次
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryAreaAroundAsync(int subType,string guid, int above, int below, long rankDate, bool withMember)
            => QueryAroundAsync(TOPKEY(subType, rankDate), subType, guid, above, below, withMember);

        /// <summary>
        /// Adds score to the member's value on the board for subType and rankDate and returns what
        /// IncrementAsync reports. The score goes to IncrementAsync as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<long> TryIncrementAreaAsync(int subType, string guid, long score, long rankDate, long joinTime)
            => IncrementAsync(TOPKEY(subType, rankDate), guid, score);
        /// <summary>
        /// 如果已经存在则会忽略
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAreaAsync(int subType, string guid, long score, long rankDate, long joinTime)
           => InsertAsync(TOPKEY(subType, rankDate), guid, BuildSortValue(subType, score, joinTime));
        /// <summary>
        /// 忽略已经存在
        /// </summary>
        public async ETTask<bool> TryInsertAreaAsync(int subType, Dictionary<string, int> scores,long rankDate, long joinTime)
        {
            // Every entry is encoded with the same joinTime. Where a subclass's BuildSortValue
            // uses the time, it is therefore equal across the whole batch.
            Dictionary<string, long> data = new Dictionary<string, long>(scores.Count);
            foreach (var kv in scores)
                data.Add(kv.Key, BuildSortValue(subType, kv.Value, joinTime));
            // The insert result is not inspected. The method reports true once the await
            // completes, so a failure shows only as an exception.
            await InsertAsync(TOPKEY(subType, rankDate), data);
            return true;
        }
        /// <summary>
        /// 忽略已经存在
        /// </summary>
        public async ETTask<bool> TryInsertAreaAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime)
        {
            // Same steps as the int overload, for long scores. Keys come from a dictionary, so Add
            // cannot meet a duplicate here.
            Dictionary<string, long> data = new Dictionary<string, long>(scores.Count);
            foreach (var kv in scores)
                data.Add(kv.Key, BuildSortValue(subType, kv.Value, joinTime));
            await InsertAsync(TOPKEY(subType, rankDate), data);
            return true;
        }
        /// <summary>
        /// 批量插入指定玩家的时间固定
        /// </summary>
        public async ETTask<bool> TryInsertAreaAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes)
        {
            // guids drives the loop, so scores, and joinTimes when given, must be at least as long
            // or indexing fails. A guid repeated in the list makes Dictionary.Add throw before
            // anything is written.
            Dictionary<string, long> data = new Dictionary<string, long>(guids.Count);
            if (joinTimes == null)
            {
                // With no join times, the current game time is read once and used for every entry.
                var now = DateMgr.Game.Now;
                for (int i = 0, iCnt = guids.Count; i < iCnt; i++)
                    data.Add(guids[i], BuildSortValue(subType, scores[i], now));
            }
            else
            {
                // Each guid takes the score and join time at the same index.
                for (int i = 0, iCnt = guids.Count; i < iCnt; i++)
                    data.Add(guids[i], BuildSortValue(subType, scores[i], joinTimes[i]));
            }
            await InsertAsync(TOPKEY(subType, rankDate), data);
            return true;
        }
        /// <summary>
        /// 写入原始排行榜 数据<br />
        /// 不作任何校验 禁止玩家数据使用
        /// </summary>
        public async ETTask<int> InsertRawAreaAsync(int subType, IDictionary<string, double> scores, long rankDate)
        {
            // Null or empty input returns 0 without any Redis call.
            if (scores == null || scores.Count == 0)
                return 0;
            long count = await InsertAsync(TOPKEY(subType, rankDate), scores);
            // The long count from Redis is narrowed to int for the caller.
            return (int)count;
        }

        /// <summary>
        /// count selects the mode. A count of 0 yields null with no Redis call, and a negative
        /// count reads the whole board through GetAllAsync. A positive count reads that many
        /// entries from fromRank; for example, fromRank 10 and count 5 reads five entries starting
        /// at 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IDictionary<string, double>> GetRawAreaAsync(int subType, int fromRank, int count, long rankDate)
        {
            if (count == 0)
                return null;
            if (count < 0)
                return GetAllAsync(TOPKEY(subType, rankDate));
            return GetRangeAsync(TOPKEY(subType, rankDate), fromRank, count);
        }

        /// <summary>
        /// Adds the area-only dist field on top of the base fields. A figure without dist leaves
        /// Dist at 0.
        /// </summary>
        protected override void Resolve(RankMember member, DData figure)
        {
            base.Resolve(member, figure);
            member.Dist = figure.QueryInt("dist", 0);
        }

        /// <summary>
        /// Chooses the proxy that receives every forwarded request below. Example: Service 81
        /// always targets service 81 whatever the subType, while Service 0 with subType 7 targets
        /// service 7.
        /// </summary>
        protected virtual IPlayServiceProxy GetServiceProxy(int subType)
        {
            int service = Service;
            if (service == 0)
                service = subType;

            return PlayServiceSystem.GetHandler(SingleComponent<PlayServiceComponent>.Instance, service);
        }

        /// <summary>
        /// Produces the stype field of every forwarded request. By default it is the proxy's Id and
        /// subType is ignored, so two subTypes routed to the same service share one stype unless a
        /// subclass overrides this.
        /// </summary>
        public virtual int BuildSubType( IPlayServiceProxy handler ,int subType) => handler.Id;

        /// <summary>
        /// Forwards a single insert as request 10006. The reply's succ flag is the result, and a
        /// reply without it counts as false. Like every forwarded call below, it starts with type
        /// and stype and carries the date.
        /// </summary>
        public override async ETTask<bool> TryInsertAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guid", guid);
            arguments.Set("score", score);
            arguments.Set("date", rankDate);
            arguments.Set("time", joinTime);
            var result = await handler.SendArea(10006, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// Batch insert sent as request 10007 with up set to false, which marks the int-score
        /// overload. The long overload sends the same code with up set to true.
        /// </summary>
        public override async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("scores", scores);
            arguments.Set("up", false);
            arguments.Set("date", rankDate);
            arguments.Set("time", joinTime);
            var result = await handler.SendArea(10007, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// Differs from the int overload only in the score type carried in scores and in up being
        /// true.
        /// </summary>
        public override async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("scores", scores);
            arguments.Set("up", true);
            arguments.Set("date", rankDate);
            arguments.Set("time", joinTime);
            var result = await handler.SendArea(10007, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// The parallel lists go out unchanged as request 10008. joinTimes is sent as given,
        /// including null.
        /// </summary>
        public override async ETTask<bool> TryInsertAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guids", guids);
            arguments.Set("scores", scores);
            arguments.Set("date", rankDate);
            arguments.Set("times", joinTimes);
            var result = await handler.SendArea(10008, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// Request 10009 returns the reply's score field, or 0 when that field is absent.
        /// </summary>
        public override async ETTask<long> TryIncrementAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guid", guid);
            arguments.Set("score", score);
            arguments.Set("date", rankDate);
            arguments.Set("time", joinTime);
            var result = await handler.SendArea(10009, arguments);
            return result.QueryLong("score", 0L);
        }

        /// <summary>
        /// Removes one guid from the board for subType and rankDate through request 10010. The
        /// result is false unless the reply sets succ.
        /// </summary>
        public override async ETTask<bool> DeleteAsync(int subType, string guid, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(4);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guid", guid);
            arguments.Set("date", rankDate);
            var result = await handler.SendArea(10010, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// Request 10011 names only the board, by type, stype and date, and no member.
        /// </summary>
        public override async ETTask<bool> DropAsync(int subType, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(3);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("date", rankDate);
            var result = await handler.SendArea(10011, arguments);
            return result.QueryBoolean("succ", false);
        }

        /// <summary>
        /// Request 10012. A reply without count gives 0, which looks the same as an empty board.
        /// </summary>
        public override async ETTask<int> CountAsync(int subType, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(3);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("date", rankDate);
            var result = await handler.SendArea(10012, arguments);
            return result.QueryInt("count", 0);
        }


        /// <summary>
        /// capacity travels in the count field of request 10022. The reply's count field comes
        /// back, or 0 when it is absent.
        /// </summary>
        public override async ETTask<int> TruncateAsync(int subType, int capacity, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(4);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("date", rankDate);
            arguments.Set("count", capacity);
            var result = await handler.SendArea(10022, arguments);
            return result.QueryInt("count", 0);
        }

        /// <summary>
        /// Request 10023. Unlike InsertRawAreaAsync, there is no null or empty check here, so an
        /// empty map is still sent.
        /// </summary>
        public override async ETTask<int> InsertRawAsync(int subType, IDictionary<string, double> scores, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(4);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("date", rankDate);
            arguments.Set("scores", scores);
            var result = await handler.SendArea(10023, arguments);
            return result.QueryInt("count", 0);
        }

        /// <summary>
        /// Request 10024 asks for count entries from fromRank. The datas field is cast with as, so
        /// a missing field or a value of another type gives null instead of throwing.
        /// </summary>
        public override async ETTask<IDictionary<string, double>> GetRawAsync(int subType, int fromRank, int count, long rankDate)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(5);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("date", rankDate);
            arguments.Set("from", fromRank);
            arguments.Set("count", count);
            var result = await handler.SendArea(10024, arguments);
            return result.Query("datas") as IDictionary<string, double>;
        }

        /// <summary>
        /// Request 10013 looks a member up by guid, and withMember travels as the member flag. A
        /// reply without an IRankEntry under entry gives null.
        /// </summary>
        public override async ETTask<IRankEntry> QueryAsync(int subType, string guid, long rankDate, bool withMember)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(5);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guid", guid);
            arguments.Set("date", rankDate);
            arguments.Set("member", withMember);
            var result = await handler.SendArea(10013, arguments);
            var entry = result.Query("entry") as IRankEntry;
            return entry;
        }

        /// <summary>
        /// Same as the guid lookup but by rank, as request 10014.
        /// </summary>
        public override async ETTask<IRankEntry> QueryAsync(int subType, int rank, long rankDate, bool withMember)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(5);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("rank", rank);
            arguments.Set("date", rankDate);
            arguments.Set("member", withMember);
            var result = await handler.SendArea(10014, arguments);
            var entry = result.Query("entry") as IRankEntry;
            return entry;
        }

        /// <summary>
        /// Rank range from and to, sent as request 10015. The list comes back through an as cast,
        /// so it is null when absent.
        /// </summary>
        public override async ETTask<IEnumerable<IRankEntry>> QueryAsync(int subType, int from, int to, long rankDate, bool withMember)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("from", from);
            arguments.Set("to", to);
            arguments.Set("date", rankDate);
            arguments.Set("member", withMember);
            var result = await handler.SendArea(10015, arguments);
            return result.Query("list") as IEnumerable<IRankEntry>;
        }

        /// <summary>
        /// Score bounds go out raw under from and to as request 10016. No BuildSortValue encoding
        /// happens on this side, unlike in QueryAreaByScoreAsync.
        /// </summary>
        public override async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int subType, long from, long to, long rankDate, bool withMember)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("from", from);
            arguments.Set("to", to);
            arguments.Set("date", rankDate);
            arguments.Set("member", withMember);
            var result = await handler.SendArea(10016, arguments);
            return result.Query("list") as IEnumerable<IRankEntry>;
        }

        /// <summary>
        /// above and below reuse the from and to fields of request 10025.
        /// </summary>
        public override async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(7);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("guid", guid);
            arguments.Set("from", above);
            arguments.Set("to", below);
            arguments.Set("date", rankDate);
            arguments.Set("member", withMember);
            var result = await handler.SendArea(10025, arguments);
            return result.Query("list") as IEnumerable<IRankEntry>;
        }

        /// <summary>
        /// Not async: it returns the proxy's pending reply to request 10017 as it is, and the
        /// caller reads its fields. me is sent under the me field alongside the from and count
        /// paging values.
        /// </summary>
        protected override ETTask<DData> QueryWithMeAsync(int subType, int from, int count, long rankDate, string me)
        {
            var handler = GetServiceProxy(subType);
            DData arguments = new DData(6);
            arguments.Set("type", Type);
            arguments.Set("stype", BuildSubType(handler, subType));
            arguments.Set("from", from);
            arguments.Set("count", count);
            arguments.Set("date", rankDate);
            arguments.Set("me", me);
            return handler.SendArea(10017, arguments);
        }

        /// <summary>
        /// Only positive scores pass, so zero and negative scores are rejected.
        /// </summary>
        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) => score > 0;
    }
}
