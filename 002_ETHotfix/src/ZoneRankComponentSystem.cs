/*
 * Extension methods that give the zone rank component its behaviour: Load builds a table of rank
 * handlers keyed by each handler's Type, and most operations look their handler up with Get. When
 * no handler is found they log an error and return 0, false or null; otherwise they forward to the
 * handler. Overloads without a subType forward with subType 0, and the void TryInsert,
 * TryIncrement, Delete, Drop and TryInsertDist overloads start the async form through Coroutine
 * without waiting for it. Settlement methods read a rank 1200 entries at a time, group the entries
 * by the app id held in each guid, and send each group to its game server, running the servers
 * concurrently in a MultiTask. Copy methods pull raw guid-to-score maps from game servers and
 * write them through InsertRawZoneAsync. The CMD_G2CS_ methods unpack a DData request, call the
 * matching operation and wrap its result in a new DData.
 */
using ETModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    /// <summary>
    /// 战区排行榜
    /// </summary>
    public static class ZoneRankComponentSystem
    {
        /// <summary>
        /// Runs when the component is created and fills the handler table at once, so Get, Contains
        /// and every operation that depends on them work as soon as Awake returns.
        /// </summary>
        public static void Awake(this ZoneRankComponent self)
        {
            Load(self);
        }

        /// <summary>
        /// Rebuilds the handler table from the subclasses of AZoneRankHandler that the event system
        /// reports, creating one instance per class. Each instance is stored under the number its
        /// Type property reports. A rank type with no handler class behind it makes every operation
        /// for that type log an error and return its fallback value.
        /// </summary>
        public static void Load(this ZoneRankComponent self)
        {
            // Clearing first means a second call replaces the table instead of adding to it, so
            // handler instances from an earlier load are not kept.
            self.Handlers.Clear();

            foreach (var type in Game.EventSystem.GetSubclass(typeof(AZoneRankHandler)))
            {
                // Activator.CreateInstance needs a parameterless constructor on each handler
                // class. From here on the instance is used only through the IZoneRankHandler
                // interface.
                IZoneRankHandler obj = Activator.CreateInstance(type) as IZoneRankHandler;
                // The key is the number the handler reports through Type, and it is the same
                // number callers pass as type to every operation below.
                self.Handlers.Add(obj.Type, obj);
            }
        }
        #region 排行榜查找
        /// <summary>
        /// 获取排名格式处理器，若没有则返回null
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IZoneRankHandler Get(this ZoneRankComponent self, int type)
        {
            // Single lookup with TryGetValue. A missing type gives null rather than an exception,
            // which is why each caller checks for null, logs and returns its own fallback.
            return self.Handlers.TryGetValue(type, out IZoneRankHandler handler) ? handler : null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Contains(this ZoneRankComponent self, int type)
        {
            // Lets callers check that a rank type has a handler before calling an operation, so
            // they can avoid the error log that the operations write for unknown types.
            return self.Handlers.ContainsKey(type);
        }
        #endregion

        #region 合服相关
        /// <summary>
        /// 合服执行所有排行的数据合并处理
        /// </summary>
        /// <param name="source">来源区服</param>
        /// <param name="target">目标区服</param>
        /// <returns></returns>
        public static async ETTask MergeAsync(this ZoneRankComponent self, CrossServerConfig target, IList<CrossServerConfig> sources)
        {
            Log.EventBlue($"战区 [{target.Id}] 开始执行 [排行榜] 合并操作");

            // Handlers form the outer loop and source servers the inner one, so each handler folds
            // in every source before the next handler starts.
            foreach (var handler in self.Handlers.Values)
            {
                foreach (CrossServerConfig source in sources)
                {
                    // Each merge is awaited before the next begins. Nothing here catches an
                    // exception, so one from a handler ends the remaining merges.
                    await handler.MergeAsync(source);
                }
            }
        }
        #endregion

        #region 拷贝/插入/删除排行榜数据
        #region 拷贝某个排行
        /// <summary>
        /// 拷贝某个排行榜到锁服
        /// </summary>
        /// <param name="self"></param>
        /// <param name="fromType">排名类型</param>
        /// <param name="fromRankDate">排行开始时间</param>
        /// <param name="server"></param>
        /// <returns>成功则为{1},失败则返回为0</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TryCopyToAsync(this ZoneRankComponent self, CrossServerConfig server, int type, long rankDate)
            => await TryCopyToAsync(self, server, type, 0, rankDate);

        /// <summary>
        /// 拷贝某个排行榜到锁服
        /// </summary>
        /// <param name="self"></param>
        /// <param name="fromType">排名类型</param>
        /// <param name="fromRankDate">排行开始时间</param>
        /// <param name="server"></param>
        /// <returns>成功则为{1},失败则返回为0</returns>
        public static async ETTask<int> TryCopyToAsync(this ZoneRankComponent self, CrossServerConfig server, int type, int subType, long rankDate)
        {
            // Returns 0 both when the type has no handler and when the handler copied nothing.
            // Only the error log tells the two cases apart.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return 0;
            }

            // The handler writes into the target server through that server's own Redis
            // connection. subType and rankDate choose which rank instance is copied, and the
            // handler's record count is returned as is.
            int record = await handler.CopyToAsync(server.GetRedisConnection(), subType, rankDate);

            return record;
        }
        #endregion

        #region 插入
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns>返回插入是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0) => await self.TryInsertAsync(type, 0, guid, score, rankDate, joinTime);

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        /// <returns>返回插入是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Same guard as the other forwarding operations: an unknown type is logged and
            // answered with this method's fallback, here false, without reaching storage.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // rankDate and joinTime are passed through unchanged, so a 0 in either is resolved by
            // the handler and not here.
            return await handler.TryInsertZoneAsync(subType, guid, score, rankDate, joinTime);
        }
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0) => TryInsertAsync(self, type, guid, score, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
            => TryInsertAsync(self, type, subType, guid, score, rankDate, joinTime).Coroutine();
        #endregion

        #region 批量插入
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        /// <returns>返回插入是否成功</returns>
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // The handler check comes before the empty check, so an unknown type gives false even
            // when there is nothing to insert.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // A null or empty score map counts as success and never reaches the handler. For
            // example, a known type with a map of Count 0 returns true without any write.
            if (scores == null || scores.Count == 0) return true;
            return await handler.TryInsertZoneAsync(subType, scores, rankDate, joinTime);
        }
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns>返回插入是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
            => await self.TryInsertAsync(type, 0, scores, rankDate, joinTime);

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
            => TryInsertAsync(self, type, subType, scores, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
            => TryInsertAsync(self, type, scores, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        /// <returns>返回插入是否成功</returns>
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Same flow as the int-score batch insert, for maps whose scores need long values.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // Null or empty maps succeed without a handler call, matching the int version, and
            // again only after the type has been found.
            if (scores == null || scores.Count == 0) return true;
            return await handler.TryInsertZoneAsync(subType, scores, rankDate, joinTime);
        }
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns>返回插入是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
            => await self.TryInsertAsync(type, 0, scores, rankDate, joinTime);

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
            => TryInsertAsync(self, type, subType, scores, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
            => TryInsertAsync(self, type, scores, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guids">玩家GUID列表(需与分数列表匹配)</param>
        /// <param name="scores">排行榜分数列表(需与玩家GUID列表匹配)</param>
        /// <param name="joinTimes">排行加入时间(需与分数列表匹配)</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns>返回插入是否成功</returns>
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, int subType,
            IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // Parallel-list batch: guids, scores and the optional joinTimes are matched by
            // position.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }

            // Only scores is checked for null or empty. guids and joinTimes go to the handler as
            // received, so any check that the list lengths agree happens in the handler, if
            // anywhere.
            if (scores == null || scores.Count == 0) return true;
            // The handler takes rankDate before the lists, the reverse of this method's own
            // parameter order.
            return await handler.TryInsertZoneAsync(subType, rankDate, guids, scores, joinTimes);
        }
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guids">玩家GUID列表(需与分数列表匹配)</param>
        /// <param name="scores">排行榜分数列表(需与玩家GUID列表匹配)</param>
        /// <param name="joinTimes">排行加入时间(需与分数列表匹配)</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns>返回插入是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> TryInsertAsync(this ZoneRankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
            => await self.TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guids">玩家GUID列表(需与分数列表匹配)</param>
        /// <param name="scores">排行榜分数列表(需与玩家GUID列表匹配)</param>
        /// <param name="joinTimes">排行加入时间(需与分数列表匹配)</param>
        /// <param name="rankDate">排行周期日期</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
            => TryInsertAsync(self, type, subType, guids, scores, joinTimes, rankDate).Coroutine();

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guids">玩家GUID列表(需与分数列表匹配)</param>
        /// <param name="scores">排行榜分数列表(需与玩家GUID列表匹配)</param>
        /// <param name="joinTimes">排行加入时间(需与分数列表匹配)</param>
        /// <param name="rankDate">排行周期日期</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsert(this ZoneRankComponent self, int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
            => TryInsertAsync(self, type, guids, scores, joinTimes, rankDate).Coroutine();
        #endregion

        #region 增量插入
        /// <summary>
        /// 增量插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns>总分数</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<long> TryIncrementAsync(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
            => await self.TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);

        /// <summary>
        /// 增量插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        /// <returns>总分数</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<long> TryIncrementAsync(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Increments add to the member's current score, and the handler returns the new total,
            // which this method passes back.
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                // 0 is the fallback for an unknown type, but it is also a possible real total, so
                // only the error log shows that the handler was missing.
                return 0;
            }
            return await handler.TryIncrementZoneAsync(subType, guid, score, rankDate, joinTime);
        }
        /// <summary>
        /// 增量插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
            => TryIncrementAsync(self, type, guid, score, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 增量插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <param name="joinTime">加入排行时间，为0则使用当前排行开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryIncrement(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
            => TryIncrementAsync(self, type, subType, guid, score, rankDate, joinTime).Coroutine();
        #endregion

        #region 删除
        /// <summary>
        /// 删除排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="rankDate"></param>
        /// <returns>返回删除是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DeleteAsync(this ZoneRankComponent self, int type, string guid, long rankDate = 0) => await DeleteAsync(self, type, 0, guid, rankDate);

        /// <summary>
        /// 删除排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <returns>返回删除是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DeleteAsync(this ZoneRankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // Returns the handler's own result, so false means either an unknown type or a delete
            // that the handler reported as not done.
            return await handler.DeleteZoneAsync(subType, guid, rankDate);
        }
        /// <summary>
        /// 删除排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="rankDate"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this ZoneRankComponent self, int type, string guid, long rankDate = 0) => DeleteAsync(self, type, guid, rankDate).Coroutine();

        /// <summary>
        /// 删除排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Delete(this ZoneRankComponent self, int type, int subType, string guid, long rankDate = 0) => DeleteAsync(self, type, subType, guid, rankDate).Coroutine();
        #endregion

        #region 清理
        /// <summary>
        /// 清理指定排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="rankDate"></param>
        /// <returns>返回操作是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DropAsync(this ZoneRankComponent self, int type, long rankDate = 0) => await DropAsync(self, type, 0, rankDate);

        /// <summary>
        /// 清理指定排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <returns>返回操作是否成功</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<bool> DropAsync(this ZoneRankComponent self, int type, int subType, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return false;
            }
            // Unlike DeleteAsync, no guid is passed, so the handler acts on the rank chosen by
            // subType and rankDate as a whole.
            return await handler.DropZoneAsync(subType, rankDate);
        }
        /// <summary>
        /// 清理指定排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="rankDate"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this ZoneRankComponent self, int type, long rankDate = 0) => DropAsync(self, type, rankDate).Coroutine();

        /// <summary>
        /// 清理指定排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Drop(this ZoneRankComponent self, int type, int subType, long rankDate = 0) => DropAsync(self, type, subType, rankDate).Coroutine();

        /// <summary>
        /// 获取所有排行榜总数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="rankDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountAsync(this ZoneRankComponent self, int type, long rankDate = 0) => await CountAsync(self, type, 0, rankDate);

        /// <summary>
        /// 获取所有排行榜总数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountAsync(this ZoneRankComponent self, int type, int subType, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return 0;
            }
            // Returns the entry count the handler reports for the chosen rank, or 0 for an unknown
            // type, which looks the same as an empty rank.
            return await handler.CountZoneAsync(subType, rankDate);
        }

        /// <summary>
        /// 截断排行榜，保留指定容量，并返回被截断的记录数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="capacity"></param>
        /// <param name="rankDate"></param>
        /// <returns>被截断的记录数</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TruncateAsync(this ZoneRankComponent self, int type, int capacity, long rankDate = 0) => await TruncateAsync(self, type, 0, capacity, rankDate);

        /// <summary>
        /// 截断排行榜，保留指定容量，并返回被截断的记录数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="capacity"></param>
        /// <param name="rankDate">排行榜开始时间，为0则使用当前最近一个周期开始时间</param>
        /// <returns>被截断的记录数</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> TruncateAsync(this ZoneRankComponent self, int type, int subType, int capacity, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return 0;
            }
            // capacity is the number of entries to keep. The handler returns how many it removed,
            // and the result is 0 for an unknown type.
            return await handler.TruncateZoneAsync(subType, capacity, rankDate);
        }
        #endregion

        #region 原始数据操作
        /// <summary>
        /// 导入指排行榜数据(用于排行榜数据重建)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="scores"></param>
        /// <param name="rankDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> InsertRawAsync(this ZoneRankComponent self, int type, int subType, IDictionary<string, double> scores, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return 0;
            }
            // Raw scores are doubles keyed by guid, the same shape GetRawAsync returns and the
            // copy methods fetch, so one method's output can be fed to the other to rebuild a
            // rank.
            return await handler.InsertRawZoneAsync(subType, scores, rankDate);
        }
        /// <summary>
        /// 获取指定排行榜数据(用于排行榜数据重建)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="scores"></param>
        /// <param name="rankDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IDictionary<string, double>> GetRawAsync(this ZoneRankComponent self, int type, int subType, int fromRank, int count, long rankDate = 0)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // fromRank and count are handed to the handler unconverted, unlike QueryRangeAsync,
            // which first turns a 1-based start into a 0-based index.
            return await handler.GetRawZoneAsync(subType, fromRank, count, rankDate);
        }
        #endregion
        #endregion

        #region 排行榜查询
        #region 查询个人信息及排名
        /// <summary>
        /// 查询个人排名记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid">查询对象GUID</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this ZoneRankComponent self, int type, string guid, long rankDate = 0, bool withMember = false) => await self.QueryAsync(type, 0, guid, rankDate, withMember);

        /// <summary>
        /// 查询个人排名记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid">查询对象GUID</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this ZoneRankComponent self, int type, int subType, string guid, long rankDate = 0, bool withMember = false)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // withMember is passed to the handler, which decides whether the entry comes back as a
            // plain record or as a RankMember.
            IRankEntry entry = await handler.QueryZoneAsync(subType, guid, rankDate, withMember);
            // Only a RankMember is resolved. ResolveAsync works on the same object before it is
            // returned, and plain records are returned untouched.
            if (entry is RankMember member) await handler.ResolveAsync(subType, member);
            return entry;
        }
        #endregion

        #region 查询个人排名
        /// <summary>
        /// 查询个人排名记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid">查询对象GUID</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this ZoneRankComponent self, int type, string guid, long rankDate = 0)
            => await self.QueryIndexAsync(type, 0, guid, rankDate);

        /// <summary>
        /// 查询个人排名记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid">查询对象GUID</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this ZoneRankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            IRankEntry entry = await self.QueryAsync(type, subType, guid, rankDate);
            // An unknown type or a guid with no entry gives a null entry, and the null-conditional
            // chain turns that into rank 0.
            return entry?.Rank ?? 0;
        }
        #endregion

        #region 查询排名记录
        /// <summary>
        /// 查询指定排名记录,可用于榜一查询等
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="rank">排名名次，注意从1开始</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this ZoneRankComponent self, int type, int rank, long rankDate = 0, bool withMember = false)
            => await self.QueryAsync(type, 0, rank, rankDate, withMember);

        /// <summary>
        /// 查询指定排名记录,可用于榜一查询等
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="rank">排名名次，注意从1开始</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryAsync(this ZoneRankComponent self, int type, int subType, int rank, long rankDate = 0, bool withMember = false)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // rank is passed to the handler exactly as received, without the 1-to-0 shift that
            // QueryRangeAsync applies.
            IRankEntry entry = await handler.QueryZoneAsync(subType, rank, rankDate, withMember);
            // Same resolve step as the guid lookup, so both query forms return members in the same
            // resolved state.
            if (entry is RankMember member) await handler.ResolveAsync(subType, member);
            return entry;
        }

        /// <summary>
        /// The range result is cast with as, so the result is null when the type is unknown and
        /// also whenever the handler's sequence is not a RankRecord array. withMember is false, so
        /// nothing is resolved.
        /// </summary>
        public static async ETTask<RankRecord[]> QueryRecordsAsync(this ZoneRankComponent self, int type, int from, int count, long rankDate = 0)
            => await self.QueryRangeAsync(type, 0, from, count, rankDate, false) as RankRecord[];

        public static async ETTask<RankRecord[]> QueryRecordsAsync(this ZoneRankComponent self, int type, int subType, int from, int count, long rankDate = 0)
            => await self.QueryRangeAsync(type, subType, from, count, rankDate, false) as RankRecord[];

        /// <summary>
        /// Asks for members, which makes QueryRangeAsync resolve them first; the result is then
        /// cast to RankMember[] and is null if the sequence is of another type.
        /// </summary>
        public static async ETTask<RankMember[]> QueryMembersAsync(this ZoneRankComponent self, int type, int from, int count, long rankDate = 0)
            => await self.QueryRangeAsync(type, 0, from, count, rankDate, true) as RankMember[];

        public static async ETTask<RankMember[]> QueryMembersAsync(this ZoneRankComponent self, int type, int subType, int from, int count, long rankDate = 0)
            => await self.QueryRangeAsync(type, subType, from, count, rankDate, true) as RankMember[];
        #endregion

        #region 指定排名范围查询
        /// <summary>
        /// 按排名范围查询指定区间排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="from">查询起始排名(包含)</param>
        /// <param name="count"></param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this ZoneRankComponent self, int type, int from, int count, long rankDate = 0, bool withMember = false)
            => await self.QueryRangeAsync(type, 0, from, count, rankDate, withMember);

        /// <summary>
        /// 按排名范围查询指定区间排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="from">查询起始排名(包含)</param>
        /// <param name="count"></param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(this ZoneRankComponent self, int type, int subType, int from, int count, long rankDate = 0, bool withMember = false)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // from is 1-based and inclusive, while the handler takes 0-based inclusive bounds. For
            // from 11 and count 10: index is 10 and end is 10 + 10 - 1 = 19, covering ranks 11 to
            // 20.
            int index = from - 1;
            int end = index + count - 1;
            IEnumerable<IRankEntry> list = await handler.QueryZoneAsync(subType, index, end, rankDate, withMember);
            // ResolveAsync is given the list cast to RankMember[]. If the handler returned another
            // kind of sequence, that cast gives null, and the null is what ResolveAsync receives.
            if (withMember && list != null) await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }
        #endregion

        #region 按分数范围查询
        /// <summary>
        /// 按分数范围查询指定区间排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="from">查询起始分数(小分数，包含)</param>
        /// <param name="to">查询起始分数(大分数，包含)</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this ZoneRankComponent self, int type, long from, long to, long rankDate = 0, bool withMember = false)
            => await self.QueryByScoreAsync(type, 0, from, to, rankDate, withMember);

        /// <summary>
        /// 按分数范围查询指定区间排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="from">查询起始分数(小分数，包含)</param>
        /// <param name="to">查询起始分数(大分数，包含)</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(this ZoneRankComponent self, int type, int subType, long from, long to, long rankDate = 0, bool withMember = false)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // The score bounds go to the handler as given. The existing notes say from is the
            // lower score and to the higher, both inclusive, but nothing here swaps or checks
            // them.
            IEnumerable<IRankEntry> list = await handler.QueryZoneByScoreAsync(subType, from, to, rankDate, withMember);
            // Members are resolved the same way as in the rank-range query.
            if (withMember && list != null) await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }
        #endregion

        #region 查询上下N条
        /// <summary>
        /// 查询附近分数排行
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid">个人GUID</param>
        /// <param name="above">前几名</param>
        /// <param name="below">后几名</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this ZoneRankComponent self, int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
            => await self.QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);

        /// <summary>
        /// 查询附近分数排行
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType">子类型</param>
        /// <param name="guid">个人GUID</param>
        /// <param name="above">前几名</param>
        /// <param name="below">后几名</param>
        /// <param name="rankDate">排行周期日期</param>
        /// <returns></returns>
        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(this ZoneRankComponent self, int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            IZoneRankHandler handler = self.Get(type);
            if (handler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {type}");
                return null;
            }
            // above and below are counts of neighbouring entries before and after the guid's
            // position, passed through without any check.
            IEnumerable<IRankEntry> list = await handler.QueryZoneAroundAsync(subType, guid, above, below, rankDate, withMember);
            if (withMember && list != null) await handler.ResolveAsync(subType, list as RankMember[]);
            return list;
        }
        #endregion

        #region 带查询自身的范围查询
        /// <summary>
        /// Builds a board reply with two keys: "list" holds the requested page and "mine" holds the
        /// caller's own entry whenever a caller guid is given.
        /// </summary>
        private static async ETTask<DData> QueryWithMeAsync(this ZoneRankComponent self, int type, int subType, int from, int count, long rankDate, string me)
        {
            // Capacity 2 matches the two keys this method can set.
            DData result = new DData(2);
            // Always asks for members, so entries on the page are resolved and each one's Guid can
            // be compared with me.
            var list = await self.QueryRangeAsync(type, subType, from, count, rankDate, true);
            if (list != null)
            {
                result.Set("list", list);
                if (!string.IsNullOrEmpty(me))
                {
                    // The page is scanned first so that the caller's entry is reused when it is
                    // already on it, saving a second query.
                    bool contains = false;
                    foreach (var entry in list)
                    {
                        if (entry.Guid == me) { contains = true; result.Set("mine", entry); break; }
                    }
                    if (!contains)
                    {
                        // Runs only when the caller is not on the page, as a lookup by guid with
                        // the member resolved. It can still return null if the caller has no
                        // entry.
                        IRankEntry entry = await self.QueryAsync(type, subType, me, rankDate, true);
                        if (entry != null) result.Set("mine", entry);
                    }
                }
            }
            // Also runs when the page query returned null. A non-empty me therefore always gets a
            // "mine" value, and an empty or null me never gets one.
            if (!string.IsNullOrEmpty(me) && !result.ContainsKey("mine"))
            {
                // Placeholder with only the guid set, so readers of the reply can rely on "mine"
                // being present even for a caller with no entry.
                result.Set("mine", new RankMember() { Guid = me });
            }
            return result;
        }
        /// <summary>
        /// Public form with me placed before rankDate; it only forwards to QueryWithMeAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<DData> QueryRangeAsync(this ZoneRankComponent self, int type, int subType, int from, int count, string me, long rankDate = 0)
            => await self.QueryWithMeAsync(type, subType, from, count, rankDate, me);
        #endregion
        #endregion

        #region 拷贝/复制排行
        #region 拷贝自身排行榜数据
        /// <summary>
        /// Copies up to count entries from one local rank into another local rank, which may differ
        /// in type, subType and period. The source handler does the copy and is given the target
        /// handler to write into.
        /// </summary>
        public static async ETTask<int> TryCopyAsync(this ZoneRankComponent self, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count)
        {
            // A count of 0 returns before any lookup, so it never logs a missing handler.
            if (count == 0) return 0;
            IZoneRankHandler fromHandler = self.Get(fromType);
            IZoneRankHandler toHandler = self.Get(toType);
            if (fromHandler == null || toHandler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {fromType} or {toType}");
                return 0;
            }
            // Returns the number of entries the source handler reports as copied.
            int copyCount = await fromHandler.CopyToZoneAsync(fromSubType, fromRankDate, toHandler, toSubType, toRankDate, count);
            return copyCount;
        }
        #endregion

        #region 服间拷贝排行榜数据
        /// <summary>
        /// Copies a rank held on one game server into a local rank. The request names the source
        /// rank's type, subType and date and asks for count entries starting at rank 1, and the raw
        /// scores in the reply are written through the target handler.
        /// </summary>
        public static async ETTask<int> TryCopyDistAsync(this ZoneRankComponent self, int distId, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count)
        {
            // Only the target handler is needed here, because the source rank lives on the game
            // server. That is why fromType is checked with RankConfig instead of the handler
            // table.
            IZoneRankHandler toHandler = self.Get(toType);
            if (toHandler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {fromType} or {toType}");
                return 0;
            }
            // Copying goes ahead only when RankConfig.IsDistRank accepts fromType; otherwise an
            // error is logged and 0 is returned before any request is sent.
            if (!RankConfig.IsDistRank(fromType))
            {
                Log.Error($"{nameof(ZoneRankComponent)}.{nameof(TryCopyDistAsync)} not support from type {fromType} to {toType}");
                return 0;
            }

            // Capacity 5 matches the five fields set below.
            DData sendData = new DData(5);
            sendData.Set("type", fromType);
            sendData.Set("stype", fromSubType);
            sendData.Set("date", fromRankDate);
            // from is fixed at 1, so the copy always starts at the first rank and only count
            // decides how far it reaches.
            sendData.Set("from", 1);
            sendData.Set("count", count);
            DData result = await Api.Zone.SendDist(distId, (ushort)7041, sendData);
            // A failed reply is logged with both ranks and their dates formatted as time strings,
            // and the method returns 0 without writing anything.
            if (!ErrType.IsSuccess(result))
            {
                Log.Event("游戏服拷贝排行", $"从排行({distId}/{fromType}/{fromSubType}/{DateMgr.Game.GetTimeDesc(fromRankDate, "yyyyMMddHHmmss")})" +
                    $"拷贝至排行({toType}/{toSubType}/{DateMgr.Game.GetTimeDesc(toRankDate, "yyyyMMddHHmmss")})失败：{result}.");
                return 0;
            }

            // The reply's "datas" is read as a guid-to-score map. A missing key or a value of
            // another type makes the as cast give null, which is treated as nothing to copy.
            var datas = result.Query("datas") as IDictionary<string, double>;
            if (datas == null || datas.Count == 0) return 0;
            // The count returned is whatever InsertRawZoneAsync reports as written into the target
            // rank.
            int copyCount = await toHandler.InsertRawZoneAsync(toSubType, datas, toRankDate);
            return copyCount;
        }

        /// <summary>
        /// Same request as TryCopyDistAsync, sent concurrently to every game server in the
        /// cross-server config, with every server's reply written into the one target rank.
        /// </summary>
        public static async ETTask<int> TryCopyDistsAsync(this ZoneRankComponent self, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count)
        {
            IZoneRankHandler toHandler = self.Get(toType);
            if (toHandler == null)
            {
                Log.Error($"{nameof(ZoneRankComponent)} can't find rank handler of type {fromType} or {toType}");
                return 0;
            }
            if (!RankConfig.IsDistRank(fromType))
            {
                Log.Error($"{nameof(ZoneRankComponent)}.{nameof(TryCopyDistAsync)} not support from type {fromType} to {toType}");
                return 0;
            }

            DData sendData = new DData(5);
            sendData.Set("type", fromType);
            sendData.Set("stype", fromSubType);
            sendData.Set("date", fromRankDate);
            sendData.Set("from", 1);
            sendData.Set("count", count);
            // async methods cannot take ref parameters, so the running total is shared with each
            // task through a StrongBox that every task adds to.
            StrongBox<int> record = new StrongBox<int>(0);
            // Run is awaited inside the using block, so the MultiTask is disposed only after Run
            // completes.
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var dist in App.Config.CrossServer.GetDists())
                {
                    // The same sendData object is handed to every task, and CopyRawFromDistAsync
                    // only reads it.
                    task.Add(CopyRawFromDistAsync(dist, toHandler, toSubType, toRankDate, sendData, record));
                }
                await task.Run();
            }
            // Total of entries written across all servers; a server whose request failed or that
            // returned no data adds nothing.
            return record.Value;
        }

        /// <summary>
        /// One server's share of TryCopyDistsAsync. A failure is logged with the request arguments,
        /// and the method returns without adding to the total.
        /// </summary>
        private static async ETTask CopyRawFromDistAsync(int distId, IZoneRankHandler toHandler, int subType, long rankDate, DData args, StrongBox<int> result)
        {
            DData data = await Api.Zone.SendDist(distId, (ushort)7041, args);
            if (!ErrType.IsSuccess(data))
            {
                Log.Event("游戏服拷贝排行", $"从({distId})拷贝排行({args})至" +
                    $"排行({toHandler.Type}/{subType}/{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")})失败：{data}.");
                return;
            }
            IDictionary<string, double> datas = data.Query("datas") as IDictionary<string, double>;
            // A missing or empty map ends this server's part quietly, with nothing logged and
            // nothing added.
            if (datas == null || datas.Count == 0) return;
            int recordCount = await toHandler.InsertRawZoneAsync(subType, datas, rankDate);
            // Adds this server's written count to the shared total after its insert has finished.
            result.Value += recordCount;
        }
        #endregion
        #endregion

        #region 排行榜结算
        /// <summary>
        /// 排行结算(分服结算)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">排行类型</param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行开始时间</param>
        /// <param name="time">排行结束时间</param>
        /// <param name="balanceType">注明排行类型(用于奖励发放区分数据)</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask BalanceRankAsync(this ZoneRankComponent self, int type, long rankDate, long time, int balanceType = 0)
            => await self.BalanceRankAsync(type, 0, rankDate, time, balanceType);

        /// <summary>
        /// 排行结算(分服结算)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">排行类型</param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行开始时间</param>
        /// <param name="time">排行结束时间</param>
        /// <param name="balanceType">注明排行类型(用于奖励发放区分数据)</param>
        /// <returns></returns>
        public static async ETTask BalanceRankAsync(this ZoneRankComponent self, int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // Settles a whole rank. Every entry is read page by page and grouped by the app id
            // taken from each guid, then each group is sent to the game server with that id.
            int times = 0;
            int count = 0;
            // Maps each app id to the records whose guids carry it, filled page by page through
            // AppendRecords.
            Dictionary<int, List<RankRecord>> dict = new Dictionary<int, List<RankRecord>>();
            while (true)
            {
                // The page start is 1-based: times 0 reads ranks 1 to 1200, times 1 reads 1201 to
                // 2400, and so on.
                RankRecord[] records = await self.QueryRecordsAsync(type, subType, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
                if (records != null)
                {
                    count += records.Length;
                    dict.AppendRecords(records);
                }
                // A short or null page ends the loop. With 2500 entries the pages hold 1200, 1200
                // and 100, and the loop stops after the third. With exactly 2400 entries it needs
                // a third query, whose empty or null page stops it.
                if (records == null || records.Length < PER_QUERY_COUNT) break;
                ++times;
            }
            // The log reports the number of entries read, together with the rank identity and both
            // times formatted as strings.
            Log.Event("跨服排行结算", $"执行排行({type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]，总人数：{count}");
            // No settlement is sent when the rank is empty or the first page came back null.
            if (count > 0)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (var kv in dict)
                    {
                        // The group key is an app id, so the server config is found by id and the
                        // request goes to that config's DistId.
                        GameServerConfig config = App.Config.CrossServer.GetDistById(kv.Key);
                        // A group with no matching server is logged and skipped, and the other
                        // servers are still settled.
                        if (config == null) { Log.Error($"{nameof(ZoneRankComponent)}.{nameof(BalanceRankAsync)} of {type}/{subType} [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}] can't find game server {kv.Key}"); continue; }
                        // Each server's settlement is added as its own task, so the servers are
                        // settled concurrently.
                        task.Add(self.BalanceRankAsync(config.DistId, type, subType, rankDate, time, kv.Value, balanceType));
                    }
                    // The method returns only after Run completes.
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// 排行结算
        /// </summary>
        /// <param name="self"></param>
        /// <param name="zone">结算的区服ID</param>
        /// <param name="type">排行类型</param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">结算排行开始时间</param>
        /// <param name="time">结算排行结束时间</param>
        /// <param name="balanceType">注明排行类型(用于奖励发放区分数据)</param>
        /// <returns></returns>
        public static async ETTask BalanceRankAsync(this ZoneRankComponent self, int type, int subType, long rankDate, long time, Func<RankRecord, bool> filter, int balanceType = 0)
        {
            // Same paging and grouping as the unfiltered form, except that a record joins a group
            // only when filter accepts it.
            int times = 0;
            int count = 0;
            Dictionary<int, List<RankRecord>> dict = new Dictionary<int, List<RankRecord>>();
            while (true)
            {
                RankRecord[] records = await self.QueryRecordsAsync(type, subType, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
                if (records != null)
                {
                    // count includes records that the filter rejects, so the log shows the size of
                    // the rank. Settlement goes ahead whenever the rank has entries, and if every
                    // record was filtered out no group exists and nothing is sent.
                    count += records.Length;
                    dict.AppendRecords(records, filter);
                }
                if (records == null || records.Length < PER_QUERY_COUNT) break;
                ++times;
            }
            Log.Event("跨服排行结算", $"执行排行({type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]，总人数：{count}");
            if (count > 0)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (var kv in dict)
                    {
                        GameServerConfig config = App.Config.CrossServer.GetDistById(kv.Key);
                        if (config == null) { Log.Error($"{nameof(ZoneRankComponent)}.{nameof(BalanceRankAsync)} of {type}/{subType} [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}] can't find game server {kv.Key}"); continue; }
                        task.Add(self.BalanceRankAsync(config.DistId, type, subType, rankDate, time, kv.Value, balanceType));
                    }
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// 执行排行榜结算至指定区服的过程
        /// </summary>
        /// <param name="self"></param>
        /// <param name="zone"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="rankDate"></param>
        /// <param name="time"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask BalanceRankToAsync(this ZoneRankComponent self, int distId, int type, long rankDate, long time, int balanceType = 0)
            => await BalanceRankToAsync(self, distId, type, 0, rankDate, time, balanceType);

        /// <summary>
        /// 执行排行榜结算至指定区服的过程
        /// </summary>
        /// <param name="self"></param>
        /// <param name="zone"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="rankDate"></param>
        /// <param name="time"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static async ETTask BalanceRankToAsync(this ZoneRankComponent self, int distId, int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // Settles only the entries that belong to one game server. The server is looked up by
            // distId, and the whole rank is still read so that its entries can be picked out.
            GameServerConfig config = App.Config.CrossServer.GetDist(distId);
            if (config == null)
            {
                // An unknown distId is logged, and nothing is read or sent.
                Log.Error($"{nameof(ZoneRankComponent)}.{nameof(BalanceRankToAsync)} not find dist({distId}) of rank({type}/{subType})");
                return;
            }
            int times = 0;
            // The config is found by DistId, but guids are matched against its Id, the same key
            // the other BalanceRankAsync forms group by before calling GetDistById.
            int appId = config.Id;
            // All matching records from every page are gathered into one list so that a single
            // request is sent.
            List<RankRecord> list = new List<RankRecord>();
            while (true)
            {
                RankRecord[] records = await self.QueryRecordsAsync(type, subType, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
                // Records whose guid carries another app id are dropped page by page, while the
                // page length still decides when the loop stops.
                if (records != null) list.AppendRecords(records, appId);
                if (records == null || records.Length < PER_QUERY_COUNT) break;
                ++times;
            }
            // Called even when no record matched; the private BalanceRankAsync then logs a skip
            // for the empty list and sends nothing.
            await self.BalanceRankAsync(distId, type, subType, rankDate, time, list, balanceType);
        }

        /// <summary>
        /// Groups records by the app id decoded from each guid, with CollectionHelper.Add putting
        /// each record into the list for its key.
        /// </summary>
        private static void AppendRecords(this Dictionary<int, List<RankRecord>> result, RankRecord[] records)
        {
            foreach (RankRecord record in records)
            {
                CollectionHelper.Add(result, RadixHelper.AppId(record.Guid), record);
            }
        }

        /// <summary>
        /// A null filter accepts every record, so this form behaves like the unfiltered one when no
        /// filter is given.
        /// </summary>
        private static void AppendRecords(this Dictionary<int, List<RankRecord>> result, RankRecord[] records, Func<RankRecord, bool> filter)
        {
            foreach (RankRecord record in records)
            {
                if (filter == null || filter(record))
                {
                    CollectionHelper.Add(result, RadixHelper.AppId(record.Guid), record);
                }
            }
        }

        /// <summary>
        /// Keeps only the records whose guid app id equals appId, in the order they were read.
        /// </summary>
        private static void AppendRecords(this List<RankRecord> result, RankRecord[] records, int appId)
        {
            foreach (RankRecord record in records)
            {
                if (RadixHelper.AppId(record.Guid) == appId)
                {
                    result.Add(record);
                }
            }
        }

        /// <summary>
        /// 执行排行榜结算至指定区服的过程
        /// </summary>
        /// <param name="self"></param>
        /// <param name="zone"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="rankDate"></param>
        /// <param name="time"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        private static async ETTask BalanceRankAsync(this ZoneRankComponent self, int distId, int type, int subType, long rankDate, long time, List<RankRecord> records, int balanceType = 0)
        {
            // Sends one settlement request with the records already chosen to a single game
            // server, and logs the start and the outcome through RecordZoneBalance.
            int count = records.Count;
            if (count == 0)
            {
                // An empty list is logged as skipped, and no request is sent.
                RecordZoneBalance(distId, type, subType, rankDate, time, balanceType, $"跳过，总人数为：{count}");
                return;
            }
            RecordZoneBalance(distId, type, subType, rankDate, time, balanceType, $"开始，总人数为：{count}");

            // Capacity 6 matches the six fields set below. balanceType travels under the key
            // "bonus".
            DData sendData = new DData(6);
            sendData.Set("type", type);
            sendData.Set("stype", subType);
            sendData.Set("date", rankDate);
            sendData.Set("time", time);
            sendData.Set("list", records);
            sendData.Set("bonus", balanceType);
            // The outcome is only logged, so callers learn nothing of a failed server from the
            // returned task.
            DData result = await Api.Zone.SendDistFromZone(distId, 7039, sendData);
            if (ErrType.IsSuccess(result))
            {
                RecordZoneBalance(distId, type, subType, rankDate, time, balanceType, "成功");
            }
            else
            {
                RecordZoneBalance(distId, type, subType, rankDate, time, balanceType, $"失败：{result}");
            }
        }
        #endregion

        #region 排行结算(自动分服结算)
        /// <summary>
        /// 排行榜结算(按战区自动分服结算)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="rankDate"></param>
        /// <param name="bonusTime"></param>
        /// <param name="balanceType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask BalanceDistsRankAsync(this ZoneRankComponent self, int type, long rankDate, long bonusTime, int balanceType = 0)
            => await self.BalanceDistsRankAsync(type, 0, rankDate, bonusTime, balanceType);

        /// <summary>
        /// 排行榜结算(按战区自动分服结算)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="rankDate"></param>
        /// <param name="bonusTime"></param>
        /// <param name="balanceType"></param>
        /// <returns></returns>
        public static async ETTask BalanceDistsRankAsync(this ZoneRankComponent self, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // Asks every game server in the cross-server config to settle the rank itself, all at
            // once. Unlike BalanceRankAsync, no entries are read or sent from here.
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var dist in App.Config.CrossServer.GetDists())
                {
                    task.Add(self.BalanceDistRankAsync(dist, type, subType, rankDate, bonusTime, balanceType));
                }
                await task.Run();
            }
        }

        /// <summary>
        /// 排行结算(单服结算指定服进行发放)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">排行类型</param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行开始时间</param>
        /// <param name="time">排行结束时间</param>
        /// <param name="balanceType">注明排行类型(用于奖励发放区分数据)</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask BalanceDistRankAsync(this ZoneRankComponent self, int distId, int type, long rankDate, long bonusTime, int balanceType = 0)
            => await self.BalanceDistRankAsync(distId, type, 0, rankDate, bonusTime, balanceType);

        /// <summary>
        /// Log line for settlements sent from here with a record list.
        /// </summary>
        private static void RecordZoneBalance(int distId, int type, int subType, long rankDate, long time, int balanceType, string desc)
        {
            Log.Event("跨服排行结算", $"区服({distId})进行排行({type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        }
        /// <summary>
        /// Log line for settlements that a game server runs on its own data, written by
        /// BalanceDistRankAsync.
        /// </summary>
        private static void RecordDistBalance(int distId, int type, int subType, long rankDate, long time, int balanceType, string desc)
        {
            Log.Event("游戏服排行结算", $"区服({distId})进行排行({type}/{subType}/{balanceType})结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        }

        /// <summary>
        /// 排行结算(单服结算指定服进行发放)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">排行类型</param>
        /// <param name="subType">子类型</param>
        /// <param name="rankDate">排行开始时间</param>
        /// <param name="time">排行结束时间</param>
        /// <param name="balanceType">注明排行类型(用于奖励发放区分数据)</param>
        /// <returns></returns>
        public static async ETTask BalanceDistRankAsync(this ZoneRankComponent self, int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // The request carries only the rank's identity, bonusTime as "time" and balanceType as
            // "bonus"; no records are attached.
            DData sendData = new DData(5);
            sendData.Set("type", type);
            sendData.Set("stype", subType);
            sendData.Set("date", rankDate);
            sendData.Set("time", bonusTime);
            sendData.Set("bonus", balanceType);
            // The reply is only logged; a failure does not throw and is not retried.
            DData result = await Api.Zone.SendDistFromZone(distId, 7040, sendData);
            if (ErrType.IsSuccess(result))
            {
                RecordDistBalance(distId, type, subType, rankDate, bonusTime, balanceType, "成功");
            }
            else
            {
                RecordDistBalance(distId, type, subType, rankDate, bonusTime, balanceType, $"失败：{result}");
            }
        }
        #endregion

        #region 排行榜插入
        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsertDist(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => TryInsertDistAsync(self, type, subType, guid, score, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsertDist(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
            => TryInsertDistAsync(self, type, 0, guid, score, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask TryInsertDistAsync(this ZoneRankComponent self, int type, string guid, long score, long rankDate = 0, long joinTime = 0)
            => await self.TryInsertDistAsync(type, 0, guid, score, rankDate, joinTime);

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <param name="guid"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        public static async ETTask TryInsertDistAsync(this ZoneRankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Inserts one score into a rank held on a game server. The request is routed by the
            // guid itself rather than by a server id.
            DData sendData = new DData(6);
            sendData.Set("type", type);
            sendData.Set("stype", subType);
            sendData.Set("guid", guid);
            sendData.Set("score", score);
            sendData.Set("date", rankDate);
            sendData.Set("time", joinTime);
            // The score is sent unchanged, and date and time keep 0 when they were not given, so
            // any defaulting happens on the receiving server.
            DData result = await Api.Zone.SendDist(guid, (ushort)7037, sendData);
            // Only a failure is logged, and the caller gets no result either way.
            if (!ErrType.IsSuccess(result))
                Log.Event("游戏服排行插入", $"排行({type}/{subType}/{guid}/{score})插入[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(joinTime, "yyyyMMddHHmmss")}]失败：{result}.");
        }

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="datas"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsertDist(this ZoneRankComponent self, int type, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
            => TryInsertDistAsync(self, type, 0, datas, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="datas"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsertDist(this ZoneRankComponent self, int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
            => TryInsertDistAsync(self, type, subType, datas, rankDate, joinTime).Coroutine();

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="datas"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask TryInsertDistAsync(this ZoneRankComponent self, int type, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
            => await self.TryInsertDistAsync(type, 0, datas, rankDate, joinTime);

        /// <summary>
        /// 排行榜插入
        /// </summary>
        /// <param name="self"></param>
        /// <param name="distId"></param>
        /// <param name="type"></param>
        /// <param name="datas"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        public static async ETTask TryInsertDistAsync(this ZoneRankComponent self, int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
        {
            // Batch insert into game-server ranks. datas maps an app id to a guid-to-score map,
            // and each map goes to its server as one request, with all servers handled at once. An
            // empty outer map returns at once.
            if (datas.Count == 0) return;

            using (MultiTask task = MultiTask.Create())
            {
                foreach (var kv in datas)
                {
                    // Outer keys are app ids, so the config is found by id and the request goes to
                    // that config's DistId.
                    GameServerConfig config = App.Config.CrossServer.GetDistById(kv.Key);
                    // An unknown app id is logged and its map is skipped, and the remaining
                    // servers still get their requests.
                    if (config == null) { Log.Error($"{nameof(ZoneRankComponent)}.{nameof(TryInsertDistAsync)} of {type}/{subType} [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(joinTime, "yyyyMMddHHmmss")}] can't find game server {kv.Key}"); continue; }
                    task.Add(InsertDistBatchAsync(config.DistId, type, subType, kv.Value, rankDate, joinTime));
                }
                await task.Run();
            }
        }

        /// <summary>
        /// Sends one server's score map. Success and failure are both logged through
        /// RecordDistInserted, without the details of the reply.
        /// </summary>
        private static async ETTask InsertDistBatchAsync(int dist, int type, int subType, Dictionary<string, int> datas, long rankDate, long joinTime)
        {
            DData sendData = new DData(5);
            sendData.Set("type", type);
            sendData.Set("stype", subType);
            sendData.Set("datas", datas);
            sendData.Set("date", rankDate);
            sendData.Set("time", joinTime);
            DData result = await Api.Zone.SendDistFromZone(dist, 7038, sendData);
            if (!ErrType.IsSuccess(result))
            {
                RecordDistInserted(dist, type, subType, rankDate, joinTime, "失败");
            }
            else
            {
                RecordDistInserted(dist, type, subType, rankDate, joinTime, "成功");
            }
        }

        private static void RecordDistInserted(int distId, int type, int subType, long rankDate, long time, string desc)
            => Log.Event("游戏服排行插入", $"区服({distId})进行排行({type}/{subType})插入[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
        #endregion
        /// <summary>
        /// Page size for every paging loop in the settlement methods; a page shorter than this
        /// marks the end of the rank.
        /// </summary>
        const int PER_QUERY_COUNT = 1200;   //每次查询排行的总数

        #region 后台接口
        #region 排行榜插入
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args">{type, guid, score, date, time}</param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_INSERT(this ZoneRankComponent self, DData args)
        {
            // Reads type, stype, guid, score, date and time from the request. Missing numbers
            // default to 0 and a missing guid to null, and the insert result is returned under
            // "succ".
            bool result = await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryLong("score", 0), args.QueryLong("date", 0), args.QueryLong("time", 0));
            return new DData("succ", result);
        }

        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_INSERT_BATCH(this ZoneRankComponent self, DData args)
        {
            bool result = true;
            // up selects a long-score map; otherwise scores is read as an int-score map. If the
            // stored map is of the other type, the as cast gives null, and the insert then reports
            // success without writing, as long as the type has a handler.
            if (args.QueryBoolean("up", false))
            {
                result = await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                //Dictionary<string, long>
                args.Query("scores") as Dictionary<string, long>,
                args.QueryLong("date", 0), args.QueryLong("time", 0));
            }
            else
            {
                result = await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                //Dictionary<string, int>
                args.Query("scores") as Dictionary<string, int>,
                args.QueryLong("date", 0), args.QueryLong("time", 0));
            }
            // The reply carries only the success flag under "succ".
            return new DData("succ", result);
        }

        public static async ETTask<DData> CMD_G2CS_RANK_INSERT_BATCH2(this ZoneRankComponent self, DData args)
        {
            // guids, scores and times are each cast to lists. A failed cast gives null, and a null
            // scores list returns success without any write.
            bool result = await self.TryInsertAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                //IList<string> guids
                args.Query("guids") as IList<string>,
                //IList<int> scores
                args.Query("scores") as IList<int>,
                //IList<int>
                args.Query("times") as IList<int>,
                args.QueryLong("date", 0));
            return new DData("succ", result);
        }
        #endregion

        #region 排行榜增量插入
        /// <summary>
        /// 插入排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args">{type, guid, score, date, time}</param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_INCREMENT(this ZoneRankComponent self, DData args)
        {
            // Returns the new total under "score", which is 0 when the type is unknown.
            long result = await self.TryIncrementAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryLong("score", 0), args.QueryLong("date", 0), args.QueryLong("time", 0));
            return new DData("score", result);
        }
        #endregion

        #region 排行榜删除
        /// <summary>
        /// 删除排行榜记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_DELETE(this ZoneRankComponent self, DData args)
        {
            // Reads type, stype, guid and date. A missing date stays 0, and the delete result is
            // returned under "succ".
            bool result = await self.DeleteAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryLong("date", 0));
            return new DData("succ", result);
        }
        #endregion

        #region 清理
        /// <summary>
        /// 清理指定排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_DROP(this ZoneRankComponent self, DData args)
        {
            // Drops the rank chosen by type, stype and date, and returns the result under "succ".
            bool result = await self.DropAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryLong("date", 0));
            return new DData("succ", result);
        }

        /// <summary>
        /// 获取所有排行榜总数
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_COUNT(this ZoneRankComponent self, DData args)
        {
            // Returns the entry count under "count", which is 0 for an unknown type.
            int count = await self.CountAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryLong("date", 0));
            return new DData("count", count);
        }

        /// <summary>
        /// 截断排行榜
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_TRUNCATE(this ZoneRankComponent self, DData args)
        {
            // The request's "count" is the capacity to keep, while the reply's "count" is the
            // number of entries removed.
            int count = await self.TruncateAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("count", 0), args.QueryLong("date", 0));
            return new DData("count", count);
        }
        #endregion

        #region 原始数据操作
        /// <summary>
        /// 导入指排行榜数据(用于排行榜数据重建)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args">{type, guid, score, date, time}</param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_INSERT_RAW(this ZoneRankComponent self, DData args)
        {
            // The request's "scores" must already be a guid-to-double map. Any other value casts
            // to null and is passed on as null.
            int result = await self.InsertRawAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                //scores
                args.Query("scores") as IDictionary<string, double>, args.QueryLong("date", 0));
            return new DData("count", result);
        }

        /// <summary>
        /// 导出指排行榜数据(用于排行榜数据重建)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_GET_RAW(this ZoneRankComponent self, DData args)
        {
            // from and count go straight to the handler and follow its range convention, unlike
            // CMD_G2CS_RANK_QUERY_RANGE, which converts its bounds.
            IDictionary<string, double> result = await self.GetRawAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("from", 0), args.QueryInt("count", 0), args.QueryLong("date", 0));
            return new DData("datas", result);
        }
        #endregion

        #region 查询
        #region 按个人查询
        /// <summary>
        /// 查询指定排行榜个个人记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args">{type, guid, date}</param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY(this ZoneRankComponent self, DData args)
        {
            // member chooses whether the entry comes back as a resolved member. A missing guid is
            // passed on as null.
            IRankEntry result = await self.QueryAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryLong("date", 0), args.QueryBoolean("member", false));
            return new DData("entry", result);
        }
        #endregion

        #region 按排名查询(榜一查询)
        /// <summary>
        /// 查询指定排名记录(可用于榜一查询)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_INDEX(this ZoneRankComponent self, DData args)
        {
            // rank is passed without conversion, so the caller sends the 1-based rank. A missing
            // rank field becomes 0.
            IRankEntry result = await self.QueryAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("rank", 0), args.QueryLong("date", 0), args.QueryBoolean("member", false));
            return new DData("entry", result);
        }
        #endregion

        #region 按排名范围查询
        /// <summary>
        /// 查询指定范围的排行榜记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_RANGE(this ZoneRankComponent self, DData args)
        {
            //获取结果是从0开始的，故需要在此进行转换
            int from = args.QueryInt("from", 0) + 1;
            // Turns the request's 0-based inclusive from and to into a 1-based start and a count.
            // For from 0 and to 9, from becomes 1 and count is 9 + 2 - 1 = 10, which
            // QueryRangeAsync turns back into index 0 and end 9.
            int count = args.QueryInt("to", 0) + 2 - from;
            IEnumerable<IRankEntry> list = await self.QueryRangeAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                from, count, args.QueryLong("date", 0), args.QueryBoolean("member", false));
            return new DData("list", list);
        }
        #endregion

        #region 按分数范围查询
        /// <summary>
        /// 按分数范围查询指定区间排行榜数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_RANGE_BY_SCORE(this ZoneRankComponent self, DData args)
        {
            // Score bounds are read as longs and passed on unchanged, and the list is resolved
            // when member is true.
            IEnumerable<IRankEntry> list = await self.QueryByScoreAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryLong("from", 0), args.QueryLong("to", 0),
                args.QueryLong("date", 0), args.QueryBoolean("member", false));
            return new DData("list", list);
        }
        #endregion

        #region 查询个人附近排名
        /// <summary>
        /// 查询附近分数排行
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_AROUND(this ZoneRankComponent self, DData args)
        {
            // The request's from and to are used as above and below, the counts of neighbours
            // before and after guid.
            IEnumerable<IRankEntry> list = await self.QueryAroundAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryString("guid", null), args.QueryInt("from", 0), args.QueryInt("to", 0),
                args.QueryLong("date", 0), args.QueryBoolean("member", false));
            return new DData("list", list);
        }
        #endregion

        #region 排行榜查询扩展
        /// <summary>
        /// 排行榜查询(查询上下N条)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_TOP(this ZoneRankComponent self, DData args) =>
            await self.QueryRangeAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("from", 0), args.QueryInt("count", 0),
                args.QueryString("me", null), args.QueryLong("date", 0));

        /// <summary>
        /// 排行榜查询(查询自身上下N条)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_BOARD(this ZoneRankComponent self, DData args)
            => await self.QueryRangeAsync(args.QueryInt("type", 0), args.QueryInt("stype", 0),
                args.QueryInt("from", 0), args.QueryInt("count", 0),
                args.QueryString("me", null), args.QueryLong("date", 0));
        #endregion

        #region 批量查询排行榜榜一(批量查询指定排行RANK 1)
        /// <summary>
        /// 批量查询排行榜榜一(批量查询指定排行RANK 1)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_RANK_QUERY_TOP1_BATCH(this ZoneRankComponent self, DData args)
        {
            // "list" holds the rank types, and the reply array has one slot per type in the same
            // order.
            List<int> types = args.QueryIntList("list", false);
            var list = new RankMember[types.Count];
            using (MultiTask task = MultiTask.Create())
            {
                for (int i = 0; i < types.Count; i++)
                {
                    // Each task writes only to its own slot, so the results line up with the
                    // requested types whichever task finishes first.
                    task.Add(QueryTopMemberAsync(self, list, i, types[i]));
                }
                await task.Run();
            }
            // The array is returned under "list" after every query has been awaited.
            return new DData("list", list);
        }

        /// <summary>
        /// Loads rank 1 for one type with subType 0 and stores it at index in the shared array.
        /// </summary>
        private static async ETTask QueryTopMemberAsync(ZoneRankComponent self, RankMember[] members, int index, int type)
        {
            // With these arguments the rank overload is chosen: rank 1, rankDate 0 and withMember
            // true, so the entry comes back resolved.
            IRankEntry entry = await self.QueryAsync(type, 1, 0, true);//查询排行榜排行为1中对象
            RankMember member = entry as RankMember;
            //查询不到该排行记录则置空Guid
            if (member == null) member = RankMember.Null;
            // A missing entry or an unknown type stores RankMember.Null instead of null, so every
            // slot in the reply is filled.
            members[index] = member;
        }

        #endregion
        #endregion
        #endregion
    }
}
