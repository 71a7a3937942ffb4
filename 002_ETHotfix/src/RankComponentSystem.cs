/*
 * Extension methods that route every ranking operation on a RankComponent to the IRankHandler
 * registered in its Handlers dictionary under an integer type. Overloads without a subType pass 0,
 * and the void wrappers start the async version with Coroutine and drop its result. When a type
 * has no handler, each path logs an error and returns a fallback (false, 0, null or an error
 * DData) without touching any store. The component also caches two top-record snapshots, loaded by
 * LoadRankAsync and read by EnterWorld to send horn announcements. The CMD_ methods read their
 * arguments from DData requests, and the settlement methods page through a ranking in blocks of
 * PER_QUERY_COUNT and pass each block to the handler's TryBalanceAsync.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;
using DData = ETModel.DData;

namespace ETHotfix
{
    public static class RankComponentSystem
    {
        /// <summary>
        /// Page size used by BalanceRankAsync. Page n (counting from 0) starts at rank n * 800 + 1,
        /// so page 2 covers ranks 1601 to 2400.
        /// </summary>
        const int PER_QUERY_COUNT = 800;

        /// <summary>
        /// Starts LoadRankAsync without awaiting it, so the caller returns before either snapshot
        /// has been refreshed.
        /// </summary>
        private static void Scan(this RankComponent self)
        {
            self.LoadRankAsync().Coroutine();
        }

        /// <summary>
        /// Runs two top-record queries one after the other and rebuilds DistHornRanks and
        /// ZoneHornRanks as guid-to-rank maps, which EnterWorld reads. The two queries use fixed
        /// arguments.
        /// </summary>
        private static async ETVoid LoadRankAsync(this RankComponent self)
        {
            var distRank = await Api.Rank.QueryTopRecordsAsync(7, 1, 0);
            // Each map is cleared only when its query returned a list, so a failed query leaves
            // the previous snapshot in place instead of emptying it.
            if (distRank != null)
            {
                self.DistHornRanks.Clear();
                foreach (var rank in distRank)
                {
                    // Uses the indexer rather than Add, so a guid that appears twice keeps the
                    // rank of its last occurrence and does not throw.
                    self.DistHornRanks[rank.Guid] = rank.Rank;
                }
            }
            var zoneRank = await Api.Rank.QueryTopRecordsAsync(1001, 1, 0);
            if (zoneRank != null)
            {
                self.ZoneHornRanks.Clear();
                foreach (var rank in zoneRank)
                {
                    self.ZoneHornRanks[rank.Guid] = rank.Rank;
                }
            }
        }

        /// <summary>
        /// Sends a horn announcement for a role that holds a cached rank. It does nothing while
        /// ServerDay is 1 or lower, and it only fires again after 5 * 3600 units of
        /// DateMgr.Game.Now have passed since the role's last announcement.
        /// </summary>
        public static void EnterWorld(this RankComponent self, Role role)
        {
            if (role.Daily.ServerDay > 1)
            {
                var now = DateMgr.Game.Now;
                // A role with no entry in LastHornTime always passes. Example: lastTime 1000 and
                // now 19001 gives 1000 + 18000 < 19001, so it fires; at now 19000 it does not.
                if (!self.LastHornTime.TryGetValue(role.Guid, out var lastTime) || lastTime + 5 * 3600 < now)
                {
                    // The zone rank takes precedence. A role present in both maps gets only the
                    // zone horn, and the dist map is checked only when the zone map has no entry.
                    if (self.ZoneHornRanks.TryGetValue(role.Guid, out var rank))
                    {
                        Api.Horn.SendZone(HornType.PowerZone, rank, role.Name);
                        // The timestamp is written only when a horn was actually sent, so a role
                        // with no cached rank is checked again on every entry.
                        self.LastHornTime[role.Guid] = now;
                    }
                    else if (self.DistHornRanks.TryGetValue(role.Guid, out rank))
                    {
                        Api.Horn.SendDist(HornType.PowerDist, rank, role.Name);
                        self.LastHornTime[role.Guid] = now;
                    }
                }
            }
        }

        #region 操作
        /// <summary>
        /// Returns null for an unregistered type. Every operation below depends on this null to log
        /// and return its fallback value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IRankHandler Get(this RankComponent self, int type)
        {
            // TryGetValue avoids the exception that the dictionary indexer would throw for a
            // missing key.
            return self.Handlers.TryGetValue(type, out var handler) ? handler : null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Contains(this RankComponent self, int type)
        {
            return self.Handlers.ContainsKey(type);
        }
        /// <summary>
        /// Starts TryUnlockAsync without waiting for the handlers to finish.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryUnlock(this RankComponent self, Role role, int unlock)
        {
            self.TryUnlockAsync(role, unlock).Coroutine();
        }
        /// <summary>
        /// 解锁
        /// </summary>
        public static async ETTask TryUnlockAsync(this RankComponent self, Role role, int unlock)
        {
            // An unlock value of 11 selects handlers whose IsDistKind is true, and 12 selects
            // those whose IsZoneKind is true. Any other value returns at once without calling any
            // handler.
            if(unlock == 11)
            {
                // The selected handlers' unlock tasks run concurrently inside the MultiTask.
                // task.Run is awaited until all of them finish, and the using block disposes the
                // MultiTask afterwards.
                using (var task = MultiTask.Create())
                {
                    foreach (var pair in self.Handlers)
                    {
                        // Reads IsDistKind through ARankHandler, so this step expects the
                        // registered handlers to derive from that class.
                        var handler = pair.Value as ARankHandler;
                        if(handler.IsDistKind)
                            task.Add(handler.TryUnlockAsync(role));
                    }
                    await task.Run();
                }
            }
            else if(unlock == 12)
            {
                // Same concurrent pattern as the branch above, filtered by IsZoneKind instead.
                using (var task = MultiTask.Create())
                {
                    foreach (var pair in self.Handlers)
                    {
                        var handler = pair.Value as ARankHandler;
                        if (handler.IsZoneKind)
                            task.Add(handler.TryUnlockAsync(role));
                    }
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// 尝试插入/更新
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> TryInsertAsync(this RankComponent self, Role role, int type, long score, long rankDate = 0, long joinTime = 0)
        {
            // Shorthand for subType 0. Each operation follows the same pattern: a subType-less
            // form forwarding 0 and a full form doing the work.
            return self.TryInsertAsync(role, type, 0, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this RankComponent self, Role role, int type, int subType, long score, long rankDate = 0, long joinTime = 0)
        {
            // The handler lookup comes first, so an unknown type returns false before any
            // achievement score is recorded.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // Records the score in the ServerAchieveComponent singleton before the ranking insert.
            // This step does not depend on whether the handler's insert later succeeds.
            ServerAchieveSystem.TryInsert(SingleComponent<ServerAchieveComponent>.Instance, role, type, score);
            return await handler.TryInsertAsync(role, subType, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, Role role, int type, long score, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget form. The bool result is discarded, and the insert may still be
            // pending when this returns.
            self.TryInsertAsync(role, type, 0, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, Role role, int type, int subType, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(role, type, subType, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> TryInsertAsync(this RankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            return self.TryInsertAsync(type, 0, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Same flow as the Role overload, but keyed by a guid string. The achievement record
            // also takes the guid rather than a Role.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // As in the Role overload, the achievement is recorded before the handler insert and
            // regardless of its outcome.
            ServerAchieveSystem.TryInsert(SingleComponent<ServerAchieveComponent>.Instance, guid, type, score);
            return await handler.TryInsertAsync(subType, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// Batch insert of guid-to-score pairs. Unlike the single inserts, it records no
        /// achievement scores.
        /// </summary>
        public static async ETTask<bool> TryInsertAsync(this RankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // A null or empty batch counts as success. This check comes after the handler lookup,
            // so an unknown type still returns false even when there is nothing to insert.
            if (scores == null || scores.Count == 0)
                return true;
            return await handler.TryInsertAsync(subType, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> TryInsertAsync(this RankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            return self.TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// Same as the int batch overload, with long scores passed to the handler's long overload.
        /// </summary>
        public static async ETTask<bool> TryInsertAsync(this RankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            if (scores == null || scores.Count == 0)
                return true;
            return await handler.TryInsertAsync(subType, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> TryInsertAsync(this RankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            return self.TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            self.TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// Batch insert from parallel lists, matched by position. rankDate comes last here, after
        /// joinTimes, unlike the other insert overloads.
        /// </summary>
        public static async ETTask<bool> TryInsertAsync(this RankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // Only scores is checked for null or empty; guids and joinTimes are passed on to the
            // handler as given.
            if (scores == null || scores.Count == 0)
                return true;
            // The handler takes rankDate before the lists in this overload.
            return await handler.TryInsertAsync(subType, rankDate, guids, scores, joinTimes);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> TryInsertAsync(this RankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            return self.TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            self.TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this RankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            self.TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate).Coroutine();
        }

        /// <summary>
        /// 尝试增量
        /// </summary>
        /// <returns>目标值</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<long> TryIncrementAsync(this RankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Forwards with subType 0 and returns the value the handler reports after the
            // increment.
            return self.TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<long> TryIncrementAsync(this RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                // 0 is returned for an unknown type, so the caller cannot tell this apart from an
                // increment whose result is 0.
                return 0;
            }
            return await handler.TryIncrementAsync(subType, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this RankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget increment. The resulting value is discarded.
            self.TryIncrementAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            self.TryIncrementAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> DeleteAsync(this RankComponent self, int type, string guid, long rankDate = 0)
        {
            return self.DeleteAsync(type, 0, guid, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DeleteAsync(this RankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            // Removes one guid's entry from the board selected by type, subType and rankDate. An
            // unknown type gives false.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            return await handler.DeleteAsync(subType, guid, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this RankComponent self, int type, string guid, long rankDate = 0)
        {
            self.DeleteAsync(type, 0, guid, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this RankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            self.DeleteAsync(type, subType, guid, rankDate).Coroutine();
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> DropAsync(this RankComponent self, int type, long rankDate = 0)
        {
            return self.DropAsync(type, 0, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DropAsync(this RankComponent self, int type, int subType, long rankDate = 0)
        {
            // Clears a whole board for the given subType and rankDate through the handler.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return false;
            }
            return await handler.DropAsync(subType, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this RankComponent self, int type, long rankDate = 0)
        {
            self.DropAsync(type, 0, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this RankComponent self, int type, int subType, long rankDate = 0)
        {
            self.DropAsync(type, subType, rankDate).Coroutine();
        }

        /// <summary>
        /// 统计数量
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<int> CountAsync(this RankComponent self, int type, long rankDate = 0)
        {
            return self.CountAsync(type, 0, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountAsync(this RankComponent self, int type, int subType, long rankDate = 0)
        {
            // Returns the handler's entry count, or 0 for an unknown type, which looks the same as
            // an empty board.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return 0;
            }
            return await handler.CountAsync(subType, rankDate);
        }

        /// <summary>
        /// 截断
        /// </summary>
        /// <param name="capacity">保留容量</param>
        /// <returns>截断掉的数量</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<int> TruncateAsync(this RankComponent self, int type, int capacity, long rankDate = 0)
        {
            return self.TruncateAsync(type, 0, capacity, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TruncateAsync(this RankComponent self, int type, int subType, int capacity, long rankDate = 0)
        {
            // Returns how many entries the handler removed to keep capacity entries, or 0 when the
            // type is unknown.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return 0;
            }
            return await handler.TruncateAsync(subType, capacity, rankDate);
        }

        /// <summary>
        /// 单个查询
        /// </summary>
        /// <param name="withMember">如果排行榜种类是跨服种类，可带上玩家数据</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<IRankEntry> QueryAsync(this RankComponent self, int type, string guid, long rankDate = 0, bool withMember = false)
        {
            return self.QueryAsync(type, 0, guid, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this RankComponent self, int type, int subType, string guid, long rankDate = 0, bool withMember = false)
        {
            // Looks up one entry by guid. The handler builds the entry, and withMember asks it to
            // include member data.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            var entry = await handler.QueryAsync(subType, guid, rankDate, withMember);
            // For dist-kind handlers, an entry that is a RankMember is passed to ResolveAsync
            // before returning. A plain record, or a null entry, skips this step.
            if (handler.IsDistKind && entry is RankMember member)
                await handler.ResolveAsync(subType, member);
            return entry;
        }

        /// <summary>
        /// 单个查询排名
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<int> QueryIndexAsync(this RankComponent self, int type, string guid, long rankDate = 0)
        {
            return self.QueryIndexAsync(type, 0, guid, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this RankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            // Calls QueryAsync with withMember left false, then reads only Rank. The 0 returned
            // for a missing entry or an unknown type is never a real rank, because rankings start
            // at 1.
            var entry = await self.QueryAsync(type, subType, guid, rankDate);
            return entry == null ? 0 : entry.Rank;
        }

        /// <summary>
        /// 单个查询
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<IRankEntry> QueryAsync(this RankComponent self, int type, int rank, long rankDate = 0, bool withMember = false)
        {
            return self.QueryAsync(type, 0, rank, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this RankComponent self, int type, int subType, int rank, long rankDate = 0, bool withMember = false)
        {
            // Looks up one entry by rank position rather than by guid. The result is resolved
            // under the same dist-kind rule as the guid query.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            var entry = await handler.QueryAsync(subType, rank, rankDate, withMember);
            if (handler.IsDistKind && entry is RankMember member)
                await handler.ResolveAsync(subType, member);
            return entry;
        }

        /// <summary>
        /// 批量查询
        /// </summary>
        public static async ETTask<RankRecord[]> QueryRecordsAsync(this RankComponent self, int type, int from, int count, long rankDate = 0)
        {
            // The cast gives null when the handler's sequence is not a RankRecord[]; null is also
            // passed through from QueryRangeAsync.
            return await self.QueryRangeAsync(type, 0, from, count, rankDate, false) as RankRecord[];
        }

        public static async ETTask<RankRecord[]> QueryRecordsAsync(this RankComponent self, int type, int subType, int from, int count, long rankDate = 0)
        {
            return await self.QueryRangeAsync(type, subType, from, count, rankDate, false) as RankRecord[];
        }

        public static async ETTask<RankMember[]> QueryMembersAsync(this RankComponent self, int type, int from, int count, long rankDate = 0)
        {
            // Asks for member data and casts the result to RankMember[]. The cast gives null for
            // any other sequence type.
            return await self.QueryRangeAsync(type, 0, from, count, rankDate, true) as RankMember[];
        }

        public static async ETTask<RankMember[]> QueryMembersAsync(this RankComponent self, int type, int subType, int from, int count, long rankDate = 0)
        {
            return await self.QueryRangeAsync(type, subType, from, count, rankDate, true) as RankMember[];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this RankComponent self, int type, int from, int count, long rankDate = 0, bool withMember = false)
        {
            return self.QueryRangeAsync(type, 0, from, count, rankDate, withMember);
        }

        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this RankComponent self, int type, int subType, int from, int count, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // Converts a 1-based starting rank into 0-based inclusive indices. Example: from 1 and
            // count 10 give min 0 and max 9; from 801 and count 800 give 800 to 1599.
            var min = from - 1;
            var max = min + count - 1;
            var list = await handler.QueryAsync(subType, min, max, rankDate, withMember);
            // Member resolution runs only when members were requested, the handler is dist-kind
            // and the list is not null.
            if (withMember && handler.IsDistKind && list != null)
                await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this RankComponent self, int type, long from, long to, long rankDate = 0, bool withMember = false)
        {
            return self.QueryByScoreAsync(type, 0, from, to, rankDate, withMember);
        }

        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this RankComponent self, int type, int subType, long from, long to, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // Queries entries whose score lies between from and to. Resolution then follows the
            // same conditions as QueryRangeAsync.
            var list = await handler.QueryByScoreAsync(subType, from, to, rankDate, withMember);
            if (withMember && handler.IsDistKind && list != null)
                await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }

        /// <summary>
        /// 范围查询
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this RankComponent self, int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            return self.QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);
        }

        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this RankComponent self, int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // Asks for the entries within above positions before and below positions after guid.
            var list = await handler.QueryAroundAsync(subType, guid, above, below, rankDate, withMember);
            // Unlike the range and score queries, this resolves whenever withMember is set and the
            // list is not null, for any handler kind.
            if (withMember && list != null)
                await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }

        /// <summary>
        /// 查询前N名排行榜
        /// </summary>
        /// <param name="me">
        /// 是否需要带上自己的数据
        /// </param>
        /// <returns></returns>
        public static async ETTask<DData> QueryTopAsync(this RankComponent self, int type, int subType, int count, long rankDate = 0, string me = null)
        {
            // Builds the top-count response in the handler itself. me is passed through as a guid
            // string.
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                // An unknown type gives a common error response rather than null, because the
                // result goes straight back as a DData reply.
                return ResponseUtil.CommonError("");
            }
            var data = await handler.QueryTopAsync(subType, count, rankDate, me);
            return data;
        }

        /// <summary>
        /// 查询排行榜范围
        /// </summary>
        /// <param name="me">
        /// 是否需要带上自己的数据
        /// </param>
        /// <returns></returns>
        public static async ETTask<DData> QueryRangeAsync(this RankComponent self, int type, int subType, int from, int count, string me, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return ResponseUtil.CommonError("");
            }
            // Unlike the IRankEntry QueryRangeAsync above, this overload passes from and count
            // unchanged and lets the handler build the DData response.
            var data = await handler.QueryRangeAsync(subType, from, count, rankDate, me);
            return data;
        }

        /// <summary>
        /// Returns the handler's raw map from string to double for count entries starting at
        /// fromRank, or null for an unknown type.
        /// </summary>
        public static async ETTask<IDictionary<string, double>> GetRawAsync(this RankComponent self, int type, int subType, int fromRank, int count, long rankDate = 0)
        {
            var handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {type}");
                return null;
            }
            var datas = await handler.GetRawAsync(subType, fromRank, count, rankDate);
            return datas;
        }

        /// <summary>
        /// 尝试拷贝
        /// </summary>
        /// <returns></returns>
        public static async ETTask<int> TryCopyAsync(this RankComponent self, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count)
        {
            // Both the source and the target handler must exist. If either is missing, nothing is
            // copied and 0 is returned.
            var fromHandler = self.Get(fromType);
            var toHandler = self.Get(toType);
            if (fromHandler == null || toHandler == null)
            {
                Log.Error($"{nameof(RankComponent)} can't find rank handler of type {fromType} or {toType}");
                return 0;
            }
            // The source handler drives the copy and receives the target handler. The return value
            // is the count that CopyToAsync reports.
            return await fromHandler.CopyToAsync(fromSubType, fromRankDate, toHandler, toSubType, toRankDate, count);
        }
        #endregion

        #region 结算

        /* == 注意 ==
         * 发奖对所有的排行都从 1 开始，这便于获取发奖名单，也便于排行奖励内容编辑和展示
         */
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask BalanceRankAsync(this RankComponent self, int type, long rankDate, long time, int balanceType = 0)
        {
            // Settles the board at subType 0.
            return self.BalanceRankAsync(type, 0, rankDate, time, balanceType);
        }

        /// <summary>
        /// 执行跨服排行榜结算
        /// </summary>
        /// <param name="type">排行类型</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="time">结算时间</param>
        /// <param name="balanceType">结算类型，用于表示结算奖励领取方式</param>
        public static async ETTask BalanceRankAsync(this RankComponent self, int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // Reads the board page by page from rank 1 and passes each page to TryBalanceAsync in
            // order, awaiting each page before querying the next. Afterwards it logs the total
            // number of records handed over.
            var handler = self.Get(type);
            if (handler == null)
            {
                // An unknown type only logs a failure entry; nothing is settled.
                Log.Error($"结算{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}排行{type}/{subType}/{balanceType}失败0。");
                return;
            }
            var times = 0;
            var count = 0;
            while (true)
            {
                // With times = 0 the query starts at rank 1, with times = 1 at rank 801, and so
                // on, so pages never overlap.
                var datas = await self.QueryRecordsAsync(type, subType, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
                if (datas != null)
                {
                    count += datas.Length;
                    // An empty but non-null page is still passed to TryBalanceAsync, and it adds 0
                    // to count.
                    await handler.TryBalanceAsync(subType, rankDate, time, datas, balanceType);
                }
                // A null page or a short page ends the loop. Example: 1700 records give pages of
                // 800, 800 and 100, so the loop stops after the third page with count 1700. With
                // exactly 1600 records, a third query is still made and ends the loop.
                if(datas == null || datas.Length < PER_QUERY_COUNT)
                {
                    break;
                }
                times++;
            }
            Log.Event("排行结算", $"执行排行({type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]，总人数：{count}");
        }

        /// <summary>
        /// Settles using the record list carried in the request under "list" rather than reading
        /// the local board. type, stype, date, time and bonus default to 0 when absent.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_RANK_BALANCE(this RankComponent self, DData args)
        {
            var handler = self.Get(args.QueryInt("type", 0));
            if (handler == null)
                return ResponseUtil.CommonError("IRankHandler");

            var subType = args.QueryInt("stype", 0);
            var date = args.QueryLong("date", 0);
            var time = args.QueryLong("time", 0);
            var balanceType = args.QueryInt("bonus", 0);
            await handler.TryBalanceAsync(subType, date, time, args.QueryList<RankRecord>("list", false), balanceType);

            Log.Event("排行结算", $"[{DateMgr.Game.GetTimeDesc(date, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]" +
                $"跨服排行({handler.Type}/{subType}/{balanceType})奖励已发放。");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Settles from the local board through BalanceRankAsync using the request's type, stype,
        /// date, time and bonus values. It replies with success even if the handler was missing.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_RANK_BALANCE_DIST(this RankComponent self, DData args)
        {
            await self.BalanceRankAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryLong("date", 0), args.QueryLong("time", 0), args.QueryInt("bonus", 0));
            return ResponseUtil.Success;
        }


        public static async ETTask<DData> CMD_AS2G_RANK_BALANCE(this RankComponent self, DData args)
        {
            // The handler must also implement IAreaRankHandler; a handler that does not is
            // rejected with the same error as an unknown type.
            var handler = self.Get(args.QueryInt("type", 0)) as IAreaRankHandler;
            if (handler == null)
                return ResponseUtil.CommonError("IRankHandler");
            var subType = args.QueryInt("stype", 0);
            var date = args.QueryLong("date", 0);
            var time = args.QueryLong("time", 0);
            var balanceType = args.QueryInt("bonus", 0);
            // The handler is cast back to IRankHandler to reach TryBalanceAsync and Type.
            await ((IRankHandler)handler).TryBalanceAsync(subType, date, time, args.QueryList<RankRecord>("list", false), balanceType);

            // id is read only for the log line below.
            var id = args.QueryInt("id", 0);
            Log.Event("排行结算", $"[{DateMgr.Game.GetTimeDesc(date, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]" +
                $"大区排行({id}/{((IRankHandler)handler).Type}/{subType}/{balanceType})奖励已发放。");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Same local-board settlement as CMD_CS2G_RANK_BALANCE_DIST.
        /// </summary>
        public static async ETTask<DData> CMD_AS2G_RANK_BALANCE_DIST(this RankComponent self, DData args)
        {
            await self.BalanceRankAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryLong("date", 0), args.QueryLong("time", 0), args.QueryInt("bonus", 0));
            return ResponseUtil.Success;
        }

        #endregion

        #region 数据上传

        /// <summary>
        /// Single guid insert from a request. The "time" key is passed as joinTime, a missing guid
        /// becomes null, and the reply is success whatever the insert returned.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_RANK_INSERT(this RankComponent self, DData args)
        {
            await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                    args.QueryString("guid", null), args.QueryLong("score", 0),
                    args.QueryLong("date", 0), args.QueryLong("time", 0));
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_CS2G_RANK_BATCH_INSERT(this RankComponent self, DData args)
        {
            // When "datas" is missing or is not a Dictionary<string, int>, the cast gives null,
            // and TryInsertAsync then reports success without inserting anything.
            await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                    args.Query("datas") as Dictionary<string, int>, args.QueryLong("date", 0),
                    args.QueryLong("time", 0));
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_CS2G_RANK_GET_RAW(this RankComponent self, DData args)
        {
            // Returns the raw score map under "datas". The entry is set even when the lookup
            // produced null.
            var datas = await self.GetRawAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("from", 0), args.QueryInt("count", 0), args.QueryLong("date", 0));
            return new DData("datas", datas);
        }

        /// <summary>
        /// Same single insert as CMD_CS2G_RANK_INSERT, reading the same keys.
        /// </summary>
        public static async ETTask<DData> CMD_AS2G_RANK_INSERT(this RankComponent self, DData args)
        {
            await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                    args.QueryString("guid", null), args.QueryLong("score", 0),
                    args.QueryLong("date", 0), args.QueryLong("time", 0));
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Same batch insert as CMD_CS2G_RANK_BATCH_INSERT, with the same cast on "datas".
        /// </summary>
        public static async ETTask<DData> CMD_AS2G_RANK_BATCH_INSERT(this RankComponent self, DData args)
        {
            await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                    args.Query("datas") as Dictionary<string, int>, args.QueryLong("date", 0),
                    args.QueryLong("time", 0));
            return ResponseUtil.Success;
        }
        #endregion

        #region 查询
        /// <summary>
        /// Returns the handler-built top-N reply directly, with "me" as the optional guid to
        /// include.
        /// </summary>
        public static ETTask<DData> CMD_RANK_QUERY_TOP(this RankComponent self, Role role, DData args)
        {
            return self.QueryTopAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("count", 0), args.QueryLong("date", 0), args.QueryString("me", null));
        }

        public static async ETTask<DData> CMD_RANK_QUERY_TOP1(this RankComponent self, Role role, DData args)
        {
            // Always looks up rank 1 with member data. A null entry is returned as is.
            var entry = await self.QueryAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0), 1, args.QueryLong("date", 0), true);
            return new DData("entry", entry);
        }

        public static ETTask<DData> CMD_RANK_QUERY_BOARD(this RankComponent self, Role role, DData args)
        {
            return self.QueryRangeAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("from", 0), args.QueryInt("count", 0), args.QueryString("me", null), args.QueryLong("date", 0));
        }

        public static async ETTask<DData> CMD_RANK_QUERY_INDEX(this RankComponent self, Role role, DData args)
        {
            // The reply's "rank" is 0 when the guid is not on the board.
            var rank = await self.QueryIndexAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryLong("date", 0));
            return new DData("rank", rank);
        }

        public static async ETTask<DData> CMD_RANK_QUERY_AROUND(this RankComponent self, Role role, DData args)
        {
            // The request's "from" and "to" keys become the above and below counts, and member
            // data is always requested.
            var list = await self.QueryAroundAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryInt("from", 0), args.QueryInt("to", 0), args.QueryLong("date", 0), true);
            return new DData("list", list);
        }

        /// <summary>
        /// Reads each type's rank-1 member for a list of types, or sends the whole request on to
        /// the default zone.
        /// </summary>
        public static async ETTask<DData> CMD_RANK_QUERY_TOP1_BATCH(this RankComponent self, Role role, DData args)
        {
            var types = args.QueryIntList("list", false);
            if (types == null || types.Count == 0)
            {
                return ResponseUtil.CommonError("");
            }
            // Only the first type decides the forwarding. When it is a zone rank and the server is
            // not merging, the request goes out unchanged through Api.Zone, and its reply is
            // returned.
            if (RankConfig.IsZoneRank(types[0]) && !App.GameServerConfig.IsMerging)
            {
                return await Api.Zone.SendDefaultZone(9014, args);
            }
            // Requests listing more types than there are registered handlers are rejected before
            // any query runs.
            if (types.Count > self.Handlers.Count)
            {
                return ResponseUtil.CommonError("");
            }
            // The result array has one slot per requested type, in request order, so the reply's
            // positions match the request's list.
            var list = new RankMember[types.Count];
            using (var task = MultiTask.Create())
            {
                for (int i = 0; i < types.Count; i++)
                {
                    // Each task receives its own index, so the concurrent queries never write to
                    // the same slot.
                    task.Add(QueryTopMemberAsync(self, list, i, types[i]));
                }
                await task.Run();
            }
            return new DData("list", list);
        }

        public static async ETTask<DData> CMD_RANK_WORSHIP_TOP(this RankComponent self, Role role, DData args)
        {
            // The type must have a config entry that allows worship. Otherwise a common error is
            // returned and no bonus is given.
            var config = RankConfigCategory.Instance.Get(args.QueryInt("type", 0));
            if(config == null || !config.CanWorship)
            {
                return ResponseUtil.CommonError("");
            }
            // Once a config Id is marked in the role's daily state, a second request is refused
            // with "Rank_Worshiped_Players".
            if (role.Daily.IsRankWorshiped(config.Id))
            {
                return ResponseUtil.CommonError("Rank_Worshiped_Players");
            }

            // The flag is set before the bonus is granted, so the worship is already recorded by
            // the time GiveBonus runs.
            role.Daily.SetRankWorship(config.Id, true);
            role.GiveBonus(1002, config.Worship, "排行榜点赞", 0, 0);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Fills one slot of the shared array with the rank-1 member of type at subType 0 and
        /// rankDate 0.
        /// </summary>
        internal static async ETTask QueryTopMemberAsync(RankComponent self, RankMember[] members, int index, int type)
        {
            // With these arguments the rank-position overload is chosen: 1 is the rank, 0 becomes
            // rankDate and true is withMember.
            var entry = await self.QueryAsync(type, 1, 0, true);
            // A missing entry, or one that is not a RankMember, is stored as RankMember.Null, so
            // the reply array never holds null.
            members[index] = entry as RankMember ?? RankMember.Null;
        }
        #endregion
    }
}
