/*
 * Keeps cross-server rankings in two layers that share the key built by TOPKEY(subType, rankDate)
 * and the Redis connection named "Cross". The methods ending in Zone and the raw, copy and merge
 * helpers work on that Redis store directly, and turn each score into a sort value with
 * BuildSortValue before writing it. The overrides of the base rank API do not touch Redis. Each
 * packs its arguments into a DData request, sends it with Api.Zone.SendZone to the server chosen
 * by GetZoneServer, and reads one field of the reply. Subclasses set Type and Period, and may
 * replace the sort value, the target server, the entry rule and the reward mails.
 */
using System;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public abstract class AZoneRankHandler : ARankHandler, IZoneRankHandler
    {
        #region 扩展

        /// <summary>
        /// Each read of this property asks ETModel.Redis for the "Cross" connection again.
        /// CopyToZoneAsync compares two such reads to decide whether a direct key-to-key copy is
        /// possible.
        /// </summary>
        public override RedisProxyComponent Redis => ETModel.Redis.GetConnection("Cross");

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertZoneAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            // Stores the BuildSortValue of score and joinTime under guid, not the raw score, and
            // passes on whatever InsertAsync reports.
            return InsertAsync(TOPKEY(subType, rankDate), guid, BuildSortValue(subType, score, joinTime));
        }

        public async ETTask<bool> TryInsertZoneAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime)
        {
            // Each int score is widened and turned into a sort value with the one joinTime given
            // for the whole batch.
            var dic = new Dictionary<string, long>(scores.Count);
            foreach (var item in scores)
            {
                dic.Add(item.Key, BuildSortValue(subType, item.Value, joinTime));
            }

            // The result of InsertAsync is not used, so this overload returns true once the batch
            // write has been awaited, and failures show up only as exceptions.
            await InsertAsync(TOPKEY(subType,  rankDate), dic);
            return true;
        }

        public async ETTask<bool> TryInsertZoneAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime)
        {
            var dic = new Dictionary<string, long>(scores.Count);
            foreach (var item in scores)
            {
                // The conversion matches the int overload; only the type of the incoming scores
                // differs.
                dic.Add(item.Key, BuildSortValue(subType, item.Value, joinTime));
            }

            await InsertAsync(TOPKEY(subType, rankDate), dic);
            return true;
        }

        public virtual async ETTask<bool> TryInsertZoneAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes)
        {
            var dic = new Dictionary<string, long>(guids.Count);
            // Without joinTimes, every entry gets the game time from DateMgr.Game.Now. It is read
            // once before the loop, so the whole batch shares one timestamp.
            if (joinTimes == null)
            {
                var joinTime = DateMgr.Game.Now;
                // guids drives the loop, so scores, and joinTimes when given, must hold at least
                // as many items. A repeated guid makes Dictionary.Add throw before anything is
                // written.
                for (int i = 0, iLen = guids.Count; i < iLen; i++)
                {
                    dic.Add(guids[i], BuildSortValue(subType, scores[i], joinTime));
                }
            }
            else
            {
                for (int i = 0, iLen = guids.Count; i < iLen; i++)
                {
                    dic.Add(guids[i], BuildSortValue(subType, scores[i], joinTimes[i]));
                }
            }

            await InsertAsync(TOPKEY(subType, rankDate), dic);
            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<long> TryIncrementZoneAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            // Adds score to the stored value as given, without passing it through BuildSortValue,
            // and returns the value IncrementAsync reports.
            return IncrementAsync(TOPKEY(subType, rankDate), guid, score);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DeleteZoneAsync(int subType, string guid, long rankDate)
        {
            return DeleteAsync(TOPKEY(subType, rankDate), guid);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DropZoneAsync(int subType, long rankDate)
        {
            return DropAsync(TOPKEY(subType, rankDate));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> CountZoneAsync(int subType, long rankDate)
        {
            return CountAsync(TOPKEY(subType, rankDate));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> TruncateZoneAsync(int subType, int capacity, long rankDate)
        {
            return TruncateAsync(TOPKEY(subType, rankDate), capacity);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryZoneAsync(int subType, string guid, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, guid, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryZoneAsync(int subType, int rank, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, rank, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryZoneAsync(int subType, int from, int to, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, from, to, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryZoneByScoreAsync(int subType, long from, long to, long rankDate, bool withMember)
        {
            // The score bounds are mapped into sort-value space the same way stored entries are,
            // with joinTime 0 for the lower bound and 1 for the upper. In a subclass whose
            // BuildSortValue returns the score unchanged, such as ZoneRankingDailyBoss, from 100
            // and to 200 stay 100 and 200.
            return QueryByScoreAsync(TOPKEY(subType, rankDate), subType, BuildSortValue(subType, from, 0), BuildSortValue(subType, to, 1), withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryZoneAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember)
        {
            return QueryAroundAsync(TOPKEY(subType, rankDate), subType, guid, above, below, withMember);
        }
        #endregion

        #region 跨服

        public async ETTask<int> InsertRawZoneAsync(int subType, IDictionary<string, double> scores, long rankDate)
        {
            // A null or empty map returns 0 without any Redis call. Otherwise the long count from
            // InsertAsync is narrowed to int.
            if (scores == null || scores.Count == 0)
            {
                return 0;
            }

            // The values are written as given, with no BuildSortValue step, so a map read by
            // GetRawZoneAsync can be written back unchanged.
            var count = await InsertAsync(TOPKEY(subType, rankDate), scores);
            return (int) count;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IDictionary<string, double>> GetRawZoneAsync(int subType, int fromRank, int count, long rankDate)
        {
            // A count of zero returns null instead of a task, which is why CopyToZoneAsync checks
            // for zero before calling here.
            if (count == 0)
            {
                return null;
            }

            // A negative count reads the whole key through GetAllAsync. A positive count reads
            // count entries starting at fromRank through GetRangeAsync.
            if (count < 0)
            {
                return GetAllAsync(TOPKEY(subType, rankDate));
            }
            else
            {
                return GetRangeAsync(TOPKEY(subType, rankDate), fromRank, count);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async ETTask<int> CopyToZoneAsync(int subType, long rankDate, IRankHandler toHandler, int toSubType, long toRankDate, int count)
        {
            // toHandler is used as an AZoneRankHandler, and its own TOPKEY and Redis give the
            // target key and connection.
            var handler = toHandler as AZoneRankHandler;
            // A full copy (negative count) between handlers that report the same Redis connection
            // is done by CopyAsync from key to key. Any other case reads the entries and writes
            // them through the target handler.
            if (count < 0 && Redis == handler.Redis)
            {
                var n1 = await CopyAsync(TOPKEY(subType, rankDate), handler.TOPKEY(toSubType, toRankDate));
                return n1;
            }
            else
            {
                if (count == 0)
                {
                    return 0;
                }

                // Reading starts at rank 1. A negative count still reaches GetAllAsync here when
                // the two connections differ.
                IDictionary<string, double> scores = await GetRawZoneAsync(subType, 1, count, rankDate);
                if (scores == null)
                {
                    return 0;
                }

                // Unless the target's class replaces InsertRawAsync, this calls the request
                // override below, so the rows go to the target's zone server instead of being
                // written to Redis directly.
                var n2 = await handler.InsertRawAsync(toSubType, scores, toRankDate);
                return n2;
            }
        }

        protected override void Resolve(RankMember member, DData figure)
        {
            base.Resolve(member, figure);
            // After the base has filled the member, the "dist" field of the figure data is added,
            // with 0 when it is missing.
            member.Dist = figure.QueryInt("dist", 0);
        }

        public ETTask<int> CopyFromAsync(RedisProxyComponent redis, int subType, long rankDate)
        {
            // CopyFromAsync and CopyToAsync only map subType and rankDate to this handler's key.
            // The transfer itself is left to the base overloads that take a key and a connection.
            return CopyFromAsync(redis, TOPKEY(subType, rankDate));
        }

        public ETTask<int> CopyToAsync(RedisProxyComponent redis, int subType, long rankDate)
        {
            return CopyToAsync(redis, TOPKEY(subType, rankDate));
        }

        public virtual async ETTask MergeAsync(CrossServerConfig source)
        {
            // Only handlers with Period 99 merge. They copy the key for subType 0 and rankDate 0
            // from the source server's Redis into this one, then log the record count with the
            // rank type and source id. Other periods do nothing unless a subclass overrides this
            // method.
            if (Period==99)
            {
                var count = await CopyFromAsync(source.GetRedisConnection(), 0, 0);
                Log.Event($"[排行榜-{Type}] 从战区 [{source.Id}] 合并 {count} 条记录");
            }
        }

        protected override int RankKind => 2;

        #endregion
        
        /// <summary>
        /// Chooses the server that owns a ranking. Period 99 always uses App.Config.CrossServer,
        /// whatever the subType and rankDate. Any other period looks up the zone server by the date
        /// GetRankDate derives. ZoneRankingAnniversaryGame and ZoneRankingDan replace this choice.
        /// </summary>
        protected virtual CrossServerConfig GetZoneServer(int subType, long rankDate)
        {
            if (Period == 99)
            {
                return App.Config.CrossServer;
            }

            return App.GameServerConfig.GetZoneServer(GetRankDate(subType, rankDate));
        }
        
        #region 跨服请求

        public override async ETTask<bool> TryInsertAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            // Each request override below stores its arguments under short keys, sends them to
            // GetZoneServer(subType, rankDate) with its own message code, and reads one field of
            // the reply through a query with a default. A reply lacking that field therefore reads
            // as false, 0 or null.
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("guid", guid);
            request.Set("score", score);
            request.Set("date", rankDate);
            request.Set("time", joinTime);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9004, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("scores", scores);
            // The int and long dictionary overloads send the same message code, 9018, and differ
            // only in the "up" flag: false here, true in the long overload.
            request.Set("up", false);
            request.Set("date", rankDate);
            request.Set("time", joinTime);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9018, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("scores", scores);
            request.Set("up", true);
            request.Set("date", rankDate);
            request.Set("time", joinTime);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9018, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<bool> TryInsertAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            // The three lists go out whole under "guids", "scores" and "times", with no pairing or
            // length check done on this side.
            request.Set("guids", guids);
            request.Set("scores", scores);
            request.Set("date", rankDate);
            request.Set("times", joinTimes);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9019, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<long> TryIncrementAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("guid", guid);
            request.Set("score", score);
            request.Set("date", rankDate);
            request.Set("time", joinTime);
            
            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9016, request);
            // Returns the "score" field of the reply, or 0 when it is absent.
            return response.QueryLong("score", 0);
        }

        public override async ETTask<bool> DeleteAsync(int subType, string guid, long rankDate)
        {
            var request = new DData(4);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("guid", guid);
            request.Set("date", rankDate);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9005, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<bool> DropAsync(int subType, long rankDate)
        {
            var request = new DData(3);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("date", rankDate);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9006, request);
            return response.QueryBoolean("succ", false);
        }

        public override async ETTask<int> CountAsync(int subType, long rankDate)
        {
            var request = new DData(3);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("date", rankDate);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9007, request);
            return response.QueryInt("count", 0);
        }

        public override async ETTask<int> TruncateAsync(int subType, int capacity, long rankDate)
        {
            var request = new DData(4);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("date", rankDate);
            // capacity travels under the "count" key.
            request.Set("count", capacity);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9023, request);
            return response.QueryInt("count", 0);
        }

        public override async ETTask<int> InsertRawAsync(int subType, IDictionary<string, double> scores, long rankDate)
        {
            var request = new DData(4);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("date", rankDate);
            request.Set("scores", scores);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9024, request);
            return response.QueryInt("count", 0);
        }

        public override async ETTask<IDictionary<string, double>> GetRawAsync(int subType, int fromRank, int count, long rankDate)
        {
            var request = new DData(5);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("date", rankDate);
            request.Set("from", fromRank);
            request.Set("count", count);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9025, request);
            // The "datas" field is cast with as, so a reply holding any other type yields null.
            // The query overrides below read "entry" and "list" the same way.
            return response.Query("datas") as IDictionary<string, double>;
        }

        public override async ETTask<IRankEntry> QueryAsync(int subType, string guid, long rankDate, bool withMember)
        {
            var request = new DData(5);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("guid", guid);
            request.Set("date", rankDate);
            request.Set("member", withMember);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9008, request);
            return response.Query("entry") as IRankEntry;
        }

        public override async ETTask<IRankEntry> QueryAsync(int subType, int rank, long rankDate, bool withMember)
        {
            var request = new DData(5);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("rank", rank);
            request.Set("date", rankDate);
            request.Set("member", withMember);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9009, request);
            return response.Query("entry") as IRankEntry;
        }

        public override async ETTask<IEnumerable<IRankEntry>> QueryAsync(int subType, int from, int to, long rankDate, bool withMember)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("from", from);
            request.Set("to", to);
            request.Set("date", rankDate);
            request.Set("member", withMember);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9010, request);
            return response.Query("list") as IEnumerable<IRankEntry>;
        }

        public override async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int subType, long from, long to, long rankDate, bool withMember)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("from", from);
            request.Set("to", to);
            request.Set("date", rankDate);
            request.Set("member", withMember);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9011, request);
            return response.Query("list") as IEnumerable<IRankEntry>;
        }

        public override async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember)
        {
            var request = new DData(7);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("guid", guid);
            // above is sent as "from" and below as "to", the same keys the rank-range query uses
            // for its bounds.
            request.Set("from", above);
            request.Set("to", below);
            request.Set("date", rankDate);
            request.Set("member", withMember);

            var response = await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9026, request);
            return response.Query("list") as IEnumerable<IRankEntry>;
        }

        protected override async ETTask<DData> QueryWithMeAsync(int subType, int from, int count, long rankDate, string me)
        {
            var request = new DData(6);
            request.Set("type", Type);
            request.Set("stype", subType);
            request.Set("from", from);
            request.Set("count", count);
            request.Set("date", rankDate);
            request.Set("me", me);

            // Returns the whole reply instead of one field, and leaves parsing it to the caller.
            return await Api.Zone.SendZone(GetZoneServer(subType, rankDate), 9012, request);
        }

        #endregion

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            // Entry needs zone support in VER, a positive score and role.IsUnlock(12), so a score
            // of 0 or less is always refused. ZoneRankingCup, ZoneRankingDan and
            // ZoneRankingDailyBoss replace this rule without the VER check.
            return VER.IsSupportZone && score > 0 && role.IsUnlock(12);
        }
    }
}
