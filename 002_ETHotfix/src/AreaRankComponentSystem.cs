/*
 * Routes leaderboard operations to per-type handler objects and fills in defaults for callers. The
 * awake and load systems both call Load, which rebuilds the component's Handlers map by creating
 * one instance of each subclass of AAreaRankHandler that the event system reports. Each public
 * method looks up a handler by its int type. If none is registered, it logs an error and returns a
 * neutral value: false, 0 or null. Otherwise it forwards the call, with subType set to 0 in the
 * shorter overloads. Fire-and-forget variants start the async version as a coroutine, and query
 * results of type RankMember are passed through the handler's ResolveAsync before they are
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Fills the handler map as soon as the component is created, so lookups work from the first
    /// call on.
    /// </summary>
    [ObjectSystem]
    public class AreaRankComponentAwakeSystem : AwakeSystem<AreaRankComponent>
    {
        public override void Awake(AreaRankComponent self)
        {
            AreaRankComponentSystem.Awake(self);
        }
    }

    /// <summary>
    /// Rebuilds the handler map when the hotfix code is reloaded, so the map holds instances of the
    /// newly loaded handler classes.
    /// </summary>
    [ObjectSystem]
    public class AreaRankComponentLoadSystem : LoadSystem<AreaRankComponent>
    {
        public override void Load(AreaRankComponent self)
        {
            AreaRankComponentSystem.Load(self);
        }
    }

    /// <summary>
    /// Stateless extension methods; the only state they use is the Handlers map on the component
    /// passed in as self.
    /// </summary>
    public static class AreaRankComponentSystem
    {
        /// <summary>
        /// Awake needs nothing beyond what Load does, so a fresh component and a reloaded one end
        /// up in the same state.
        /// </summary>
        public static void Awake(this AreaRankComponent self)
        {
            Load(self);
        }

        public static void Load(this AreaRankComponent self)
        {
            // Clearing first means each load starts from an empty map instead of adding onto the
            // handlers from the previous load.
            self.Handlers.Clear();

            // Each type in the returned set gets exactly one handler instance below.
            var types = Game.EventSystem.GetSubclass(typeof(AAreaRankHandler));
            foreach (var type in types)
            {
                // The type needs a parameterless constructor, because Activator.CreateInstance is
                // called with no arguments.
                IAreaRankHandler handler = Activator.CreateInstance(type) as IAreaRankHandler;
                // The key is the handler's own Type value, and that is the int every method below
                // receives as its type argument.
                self.Handlers.Add(((IRankHandler)handler).Type, handler);
            }
        }

        /// <summary>
        /// Every operation in this class goes through this lookup, so an unregistered type always
        /// reaches the error branch in the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IAreaRankHandler Get(this AreaRankComponent self, int type)
        {
            // When the key is absent, TryGetValue sets handler to its default, null, and callers
            // test for that.
            self.Handlers.TryGetValue(type, out var handler);
            return handler;
        }

        #region 增加
        /// <summary>
        /// Shorthand for subType 0; the other arguments are forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            return await self.TryInsertAsync(type, 0, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Returns false only when no handler exists for the type; otherwise the result comes from
        /// the handler's TryInsertAreaAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            return await handler.TryInsertAreaAsync(subType, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Discards the bool result; a missing handler still shows up only as the logged error.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// Same as the previous overload but with an explicit subType; the caller gets no signal of
        /// success or failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }
        #endregion

        #region 增加（批量）
        //批量增加
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // The handler lookup comes before the empty check, so an unknown type returns false
            // even when scores is empty.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // A null or empty batch counts as success and never reaches the handler; for example,
            // type 3 with a registered handler and an empty dictionary returns true at once.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            // The whole dictionary goes to the handler in a single call, and its bool is the
            // result of the batch.
            return await handler.TryInsertAreaAsync(subType, scores, rankDate, joinTime);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Batch insert with int scores into subType 0.
            return await self.TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Starts the int-score batch insert without waiting and drops its result.
            self.TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Starts the int-score batch insert for subType 0 without waiting.
            self.TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        //批量增加
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Same flow as the int-score batch above, for long scores: handler check, then the
            // empty check, then a single handler call.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // Null or empty input returns true without touching the handler.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            return await handler.TryInsertAreaAsync(subType, scores, rankDate, joinTime);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Long-score batch insert into subType 0.
            return await self.TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Starts the long-score batch insert without waiting.
            self.TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Starts the long-score batch insert for subType 0 without waiting.
            self.TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        //批量增加
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Parallel-list form: guids, scores and the optional joinTimes are read together by
            // the handler.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // Only scores is tested for emptiness. guids and joinTimes are passed to the handler
            // as given, and joinTimes defaults to null.
            if (scores == null || scores.Count == 0)
            {
                return true;
            }

            // The handler takes rankDate before the lists here, unlike the dictionary overloads,
            // where it comes after the scores.
            return await handler.TryInsertAreaAsync(subType, rankDate, guids, scores, joinTimes);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this AreaRankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Parallel-list insert into subType 0; joinTimes and rankDate come last to match the
            // core overload.
            return await self.TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Starts the parallel-list insert without waiting and drops its result.
            self.TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate).Coroutine();
        }

        //批量增加
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this AreaRankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Starts the parallel-list insert for subType 0 without waiting.
            self.TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate).Coroutine();
        }
        #endregion
        #region 增量
        /// <summary>
        /// Adds score to a member's value in subType 0 instead of replacing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<long> TryIncrementAsync(this AreaRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            return await self.TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Returns whatever long the handler produces; a missing handler yields 0, so the caller
        /// cannot tell it apart from a handler result of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<long> TryIncrementAsync(this AreaRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            return await handler.TryIncrementAreaAsync(subType, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Starts the increment without waiting; the new value is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this AreaRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryIncrementAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// Same as the previous overload with an explicit subType.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this AreaRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryIncrementAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }
        #endregion

        /// <summary>
        /// Removes one guid from subType 0 of the ranking for rankDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DeleteAsync(this AreaRankComponent self, int type, string guid, long rankDate = 0)
        {
            return await self.DeleteAsync(type, 0, guid, rankDate);
        }

        /// <summary>
        /// Returns false when no handler exists; otherwise it returns the handler's DeleteAreaAsync
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DeleteAsync(this AreaRankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            return await handler.DeleteAreaAsync(subType, guid, rankDate);
        }

        /// <summary>
        /// Fire-and-forget delete for subType 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this AreaRankComponent self, int type, string guid, long rankDate = 0)
        {
            self.DeleteAsync(type, 0, guid, rankDate).Coroutine();
        }

        /// <summary>
        /// Fire-and-forget delete with an explicit subType.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this AreaRankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            self.DeleteAsync(type, subType, guid, rankDate).Coroutine();
        }

        /// <summary>
        /// Drops the whole subType 0 ranking for rankDate, not a single entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DropAsync(this AreaRankComponent self, int type, long rankDate = 0)
        {
            return await self.DropAsync(type, 0, rankDate);
        }

        /// <summary>
        /// Returns false when no handler exists; otherwise the handler decides what dropping a
        /// subType means.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DropAsync(this AreaRankComponent self, int type, int subType, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            return await handler.DropAreaAsync(subType, rankDate);
        }

        /// <summary>
        /// Fire-and-forget drop for subType 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this AreaRankComponent self, int type, long rankDate = 0)
        {
            self.DropAsync(type, 0, rankDate).Coroutine();
        }

        /// <summary>
        /// Fire-and-forget drop with an explicit subType.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this AreaRankComponent self, int type, int subType, long rankDate = 0)
        {
            self.DropAsync(type, subType, rankDate).Coroutine();
        }

        /// <summary>
        /// Number of entries in subType 0 for rankDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountAsync(this AreaRankComponent self, int type, long rankDate = 0)
        {
            return await self.CountAsync(type, 0, rankDate);
        }
        /// <summary>
        /// Returns 0 when no handler exists, the same value as an empty ranking.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountAsync(this AreaRankComponent self, int type, int subType, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            return await handler.CountAreaAsync(subType, rankDate);
        }

        /// <summary>
        /// 截取列表
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TruncateAsync(this AreaRankComponent self, int type, int capacity, long rankDate = 0)
        {
            return await self.TruncateAsync(type, 0, capacity, rankDate);
        }

        /// <summary>
        /// 截取列表
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TruncateAsync(this AreaRankComponent self, int type, int subType, int capacity, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            return await handler.TruncateAreaAsync(subType, capacity, rankDate);
        }

        /// <summary>
        /// 直接插入原始记录
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> InsertRawAsync(this AreaRankComponent self, int type, int subType, IDictionary<string, double> scores, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            return await handler.InsertRawAreaAsync(subType, scores, rankDate);
        }

        /// <summary>
        /// fromRank goes to the handler as given. QueryRangeAsync, by contrast, shifts its start
        /// down by one first.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IDictionary<string, double>> GetRawAsync(this AreaRankComponent self, int type, int subType, int fromRank, int count, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            return await handler.GetRawAreaAsync(subType, fromRank, count, rankDate);
        }

        #region 查询
        /// <summary>
        /// Looks up one member by guid in subType 0; withMember is forwarded to the handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this AreaRankComponent self, int type, string guid, long rankDate = 0, bool withMember = false)
        {
            return await self.QueryAsync(type, 0, guid, rankDate, withMember);
        }

        /// <summary>
        /// Returns null when no handler exists or when the handler finds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this AreaRankComponent self, int type, int subType, string guid, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            var entry = await handler.QueryAreaAsync(subType, guid, rankDate, withMember);
            // Only a RankMember result is resolved; any other IRankEntry comes back as the handler
            // returned it.
            if (entry is RankMember member)
            {
                await handler.ResolveAsync(subType, member);
            }

            return entry;
        }

        /// <summary>
        /// Rank of guid in subType 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this AreaRankComponent self, int type, string guid, long rankDate = 0)
        {
            return await self.QueryIndexAsync(type, 0, guid, rankDate);
        }

        /// <summary>
        /// Reuses the guid query without member data, which only needs the Rank field.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this AreaRankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            var entry = await self.QueryAsync(type, subType, guid, rankDate, false);
            // 0 stands for both "no handler" and "guid not ranked".
            return entry == null ? 0 : entry.Rank;
        }

        /// <summary>
        /// Lookup by rank position instead of guid. With three int arguments after self, for
        /// example (1, 2, 3), C# picks the (type, subType, rank) overload because it is an exact
        /// int match, while this one would need an int-to-long conversion for rankDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this AreaRankComponent self, int type, int rank, long rankDate = 0, bool withMember = false)
        {
            return await self.QueryAsync(type, 0, rank, rankDate, withMember);
        }

        /// <summary>
        /// Same handler check and RankMember resolution as the guid lookup, but the position is
        /// passed to the handler's rank-based QueryAreaAsync.
        /// </summary>
        public static async ETTask<IRankEntry> QueryAsync(this AreaRankComponent self, int type, int subType, int rank, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            // rank goes to the handler as given, with none of the one-based shift that
            // QueryRangeAsync applies.
            var entry = await handler.QueryAreaAsync(subType, rank, rankDate, withMember);
            if (entry is RankMember member)
            {
                await handler.ResolveAsync(subType, member);
            }

            return entry;
        }

        /// <summary>
        /// Range without member data; the cast yields null if the handler returns anything other
        /// than a RankRecord array.
        /// </summary>
        public static async ETTask<RankRecord[]> QueryRecordsAsync(this AreaRankComponent self, int type, int from, int count, long rankDate = 0)
        {
            var list = await self.QueryRangeAsync(type, 0, from, count, rankDate, false);
            return list as RankRecord[];
        }

        /// <summary>
        /// Same as above with an explicit subType.
        /// </summary>
        public static async ETTask<RankRecord[]> QueryRecordsAsync(this AreaRankComponent self, int type, int subType, int from, int count, long rankDate = 0)
        {
            var list = await self.QueryRangeAsync(type, subType, from, count, rankDate, false);
            return list as RankRecord[];
        }

        /// <summary>
        /// Range with member data; the cast yields null if the handler returns anything other than
        /// a RankMember array.
        /// </summary>
        public static async ETTask<RankMember[]> QueryMembersAsync(this AreaRankComponent self, int type, int from, int count, long rankDate = 0)
        {
            var list = await self.QueryRangeAsync(type, 0, from, count, rankDate, true);
            return list as RankMember[];
        }

        /// <summary>
        /// Same as above with an explicit subType.
        /// </summary>
        public static async ETTask<RankMember[]> QueryMembersAsync(this AreaRankComponent self, int type, int subType, int from, int count, long rankDate = 0)
        {
            var list = await self.QueryRangeAsync(type, subType, from, count, rankDate, true);
            return list as RankMember[];
        }

        /// <summary>
        /// from counts from 1, and the range covers count entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this AreaRankComponent self, int type, int from, int count, long rankDate = 0, bool withMember = false)
        {
            return await self.QueryRangeAsync(type, 0, from, count, rankDate, withMember);
        }

        /// <summary>
        /// Returns null when no handler exists; otherwise it returns the handler's list, resolved
        /// when withMember is set.
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this AreaRankComponent self, int type, int subType, int from, int count, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            //模拟redis接口，以1开始；
            from = from - 1;
            // to is inclusive. For example, from 1 and count 10 become 0 to 9, the handler's
            // zero-based slice for ranks 1 through 10.
            int to = from + count - 1;

            var list = await handler.QueryAreaAsync(subType, from, to, rankDate, withMember);
            // Resolution runs only when member data was asked for; the as-cast passes null to
            // ResolveAsync if the list is not a RankMember array.
            if (withMember && list != null)
            {
                await handler.ResolveAsync(subType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// from and to here are scores, not rank positions, so no one-based shift applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this AreaRankComponent self, int type, long from, long to, long rankDate = 0, bool withMember = false)
        {
            return await self.QueryByScoreAsync(type, 0, from, to, rankDate, withMember);
        }

        /// <summary>
        /// Same handler check and resolution as QueryRangeAsync, but the bounds are score values
        /// given straight to the handler.
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this AreaRankComponent self, int type, int subType, long from, long to, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            // The score bounds go to QueryAreaByScoreAsync unchanged.
            var list = await handler.QueryAreaByScoreAsync(subType, from, to, rankDate, withMember);
            if (withMember && list != null)
            {
                await handler.ResolveAsync(subType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// above and below are counts of entries on each side of guid, taken from subType 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this AreaRankComponent self, int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            return await self.QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);
        }

        /// <summary>
        /// Returns null when no handler exists; otherwise it returns the handler's window around
        /// guid, resolved when withMember is set.
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this AreaRankComponent self, int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(AreaRankComponent)} can't find rank handler of type {type}");
                return null;
            }

            // The handler centres the window on guid, so its result depends on where guid ranks.
            var list = await handler.QueryAreaAroundAsync(subType, guid, above, below, rankDate, withMember);
            if (withMember && list != null)
            {
                await handler.ResolveAsync(subType, list as RankMember[]);
            }

            return list;
        }

        /// <summary>
        /// Builds a two-key result: "list" holds the page and "mine" holds the caller's entry;
        /// "list" is set only when a page was fetched.
        /// </summary>
        private static async ETTask<DData> QueryWithMeAsync(this AreaRankComponent self, int type, int subType, int from, int count, long rankDate, string me)
        {
            var result = new DData(2);

            // Members are always requested, so entries in the list and the "mine" entry are
            // resolved before use.
            var list = await self.QueryRangeAsync(type, subType, from, count, rankDate, true);
            if (list != null)
            {
                result.Set("list", list);

                // With no me, only "list" is filled and the placeholder step below is skipped.
                if (!string.IsNullOrEmpty(me))
                {
                    bool contains = false;
                    // When me is on the page, its entry is reused and no second query is made.
                    foreach (var item in list)
                    {
                        if (item.Guid == me)
                        {
                            contains = true;
                            result.Set("mine", item);
                            break;
                        }
                    }

                    if (!contains)
                    {
                        // me is not on this page, so its entry is fetched with a separate guid
                        // lookup.
                        var mine = await self.QueryAsync(type, subType, me, rankDate, true);
                        if (mine != null)
                        {
                            result.Set("mine", mine);
                        }
                    }
                }
            }
            // Whenever me is given, "mine" is always present: if the page is null or the lookup
            // found nothing, a placeholder is used.
            if (!string.IsNullOrEmpty(me) && !result.ContainsKey("mine"))
            {
                // The placeholder carries only Guid, so its other fields stay at their defaults.
                result.Set("mine", new RankMember() { Guid = me });
            }

            return result;
        }

        /// <summary>
        /// 列表和玩家对应的积分、排名
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<DData> QueryRangeAsync(this AreaRankComponent self, int type, int subType, int from, int count, string me, long rankDate = 0)
        {
            // The from argument keeps the one-based meaning of QueryRangeAsync.
            return await self.QueryWithMeAsync(type, subType, from, count, rankDate, me);
        }
        #endregion
    }
}
