/*
 * Stores battle logs in two places: an in-memory container of BattleLogDataEntity keyed by a
 * string index, and BattleLogRecord documents in the Mongo log collection keyed by the same kind
 * of index. Init creates the data object, starts the cleanup scanner and then purges expired Mongo
 * documents. The synchronous Add, AddOrReplace, Get and Remove methods work only on the container
 * and stamp entries with game-clock seconds. The async methods serialize DData to bytes for Mongo
 * and rebuild it when reading. Expiry uses game-clock Time for the container and UTC CreateAt for
 * Mongo.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    /// <summary>
    /// 玩家战斗日志系统（Mongo 短期存储，保留 1 天）。
    /// 采用组件自调度定时器：每天 4:15 开始清理过期日志。
    /// </summary>
    public static partial class BattleLogDataSystem
    {
        /// <summary>
        /// One retention value drives both expiry passes: game-clock seconds for the container and
        /// UTC days for Mongo.
        /// </summary>
        private const int RetentionDays = 1; // 只保留 1 天
        /// <summary>
        /// 15300 seconds is 4 h 15 min past the day start returned by GetDayStartTime.
        /// </summary>
        private const int CleanupTriggerOffsetSeconds = 15300; // 每天 4:15 触发清理
        /// <summary>
        /// Data must exist before the scanner starts or cleanup runs, so the assignment comes
        /// first.
        /// </summary>
        public static async ETTask Init(this BattleLogDataComponent self)
        {
            self.Data = await GameplayDomain.Create<BattleLogData>();
            // 启动组件自调度扫描定时器
            StartCleanupScanner(self);
            //清除过期日志
            await CleanupExpiredLogsAsync(self);
        }

        /// <summary>
        /// 清理过期的战斗日志（对外公开，可手动调用）
        /// </summary>
        public static void CleanupExpiredLogs(this BattleLogDataComponent self)
        {
            // Starts the Mongo purge without awaiting it; the container pass below runs at once
            // and does not depend on the Mongo result.
            CleanupExpiredLogsAsync(self).Coroutine();
            if (self.Container != null && self.Container.Count > 0)
            {
                int expireSeconds = RetentionDays * DateMgr.OneDaySec;
                // Example: Now 200000 and OneDaySec 86400 give 113600, so entities whose Time is
                // at most 113600 are removed.
                int expireTimestamp = DateMgr.Game.Now - expireSeconds;
                var list = new List<string>();
                foreach (BattleLogDataEntity entity in self.Container.Values)
                {
                    // A Time of 0 means the entry was never stamped, and it is kept.
                    if (entity.Time > 0 && entity.Time <= expireTimestamp)
                    {
                        list.Add(entity.Index);
                    }
                }

                // Keys are gathered first and removed here, so the container is not changed while
                // its Values are being enumerated.
                for (int i = 0; i < list.Count; i++)
                {
                    self.Container.Remove(list[i]);
                }

                if (list.Count > 0)
                {
                    Log.Info($"[BattleLogData]自动清理过期记录 {list.Count} 条，保留天数: {RetentionDays}");
                }
            }
        }



        /// <summary>
        /// OnReplace 钩子
        /// </summary>
        public static void OnReplace(this BattleLogDataEntity self)
        {

        }

        #region 下面是添加日志

        /**
		* 添加战斗日志
		*/
        public static BattleLogDataEntity AddLog(this BattleLogDataComponent self, DData log, string index = "")
        {
            return null;
        }

        /// <summary>
        /// 添加
        /// </summary>
        public static BattleLogDataEntity Add(this BattleLogDataComponent self, DData data, string index = "")
        {
            // An empty index is replaced by a UID generated from IdGenerater.
            if (string.IsNullOrEmpty(index)) index = RadixHelper.UID(IdGenerater.GenerateId());
            // On a duplicate index the existing entity is returned unchanged and the new data is
            // dropped, with only an error log.
            if (self.Container.Contains(index))
            {
                Log.Error("[BattleLogData]实时战斗记录已经包含了ID[" + index + "]，请勿重复添加，如需覆盖使用 AddOrReplace ！！");
                return self.Get(index);
            }
            // The entry is created with an empty DData; Log and Time are filled in afterwards.
            BattleLogDataEntity entity = self.Container.New(index, new DData()) as BattleLogDataEntity;
            entity.Log = data;
            entity.Time = DateMgr.Game.Now;
            return entity;
        }

        /// <summary>
        /// 添加或者替换
        /// </summary>
        public static BattleLogDataEntity AddOrReplace(this BattleLogDataComponent self, DData data, string index = "")
        {
            if (string.IsNullOrEmpty(index)) index = RadixHelper.UID(IdGenerater.GenerateId());
            BattleLogDataEntity entity;
            // True when the index already exists, that is when this call replaces an entry.
            bool isNewAdd = self.Container.Contains(index);
            if (isNewAdd)
            {
                entity = self.Get(index);
            }
            else
            {
                entity = self.Container.New(index, new DData()) as BattleLogDataEntity;
            }

            entity.Log = data;
            entity.Time = DateMgr.Game.Now;

            // 如果是替换，一定要手动调用一下这个方法
            if (isNewAdd)
            {
                // Runs only on the replace path, and only after Log and Time hold the new values.
                entity.OnReplace();
            }

            return entity;
        }

        #endregion


        #region 获取日志
        /// <summary>
        /// 查询
        /// </summary>
        public static BattleLogDataEntity Get(this BattleLogDataComponent self, string index)
        {
            // The as cast yields null when the index is absent or the stored object is not a
            // BattleLogDataEntity.
            BattleLogDataEntity entity = self.Container.Query(index) as BattleLogDataEntity;
            return entity;
        }

        /**
        * 获取战斗日志
        */
        public static DData GetLog(this BattleLogDataComponent self, string index)
        {
            BattleLogDataEntity entity = self.Container.Query(index) as BattleLogDataEntity;
            return entity?.Log;
        }

        /// <summary>
        /// 获取多条
        /// </summary>
        public static List<DData> GetLogs(this BattleLogDataComponent self, List<string> list)
        {
            // Null or empty input gives null, not an empty list.
            if (list == null || list.Count <= 0) return null;
            List<DData> result = new List<DData>();
            for (int i = 0; i < list.Count; i++)
            {
                // A missing index still adds a null slot, so result[i] always matches list[i].
                var log = self.GetLog(list[i]);
                result.Add(log);
            }
            return result;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public static void Remove(this BattleLogDataComponent self, string index)
        {
            // An empty index is ignored.
            if (string.IsNullOrEmpty(index)) return;
            self.Container.Remove(index);
        }

        /// <summary>
        /// 清除全部记录
        /// </summary>
        public static void ClearAll(this BattleLogDataComponent self)
        {
            // An empty or null container returns without logging.
            if (self.Container == null || self.Container.Count <= 0) return;
            int cleared = self.Container.Count;
            self.Container.Clear();
            Log.Info($"[BattleLogData]已清除全部记录 {cleared} 条");
        }
        #endregion

        #region 定时清理

        /// <summary>
        /// 计算到下一个清理触发时刻的秒数：每天 4:15
        /// </summary>
        private static int GetDelayToNextDaySeconds()
        {
            int nowTs = DateMgr.Game.Now;
            int dayStart = DateMgr.Game.GetDayStartTime(nowTs);
            int todayTriggerTs = dayStart + CleanupTriggerOffsetSeconds;
            // Example with OneDaySec 86400: at dayStart+10000 the delay is 5300; at dayStart+20000
            // today's trigger has passed, giving 15300+86400-20000 = 81700.
            int delay = todayTriggerTs > nowTs
                ? (todayTriggerTs - nowTs)
                : ((todayTriggerTs + DateMgr.OneDaySec) - nowTs);
            // A non-positive result falls back to 60 seconds.
            return delay > 0 ? delay : 60;
        }

        #endregion

        #region Async Methods
        /// <summary>
        /// 异步添加战斗日志（Mongo 写入）
        /// </summary>
        public static async ETTask<string> AddLogAsync(this BattleLogDataComponent self, DData log, string index = "", DData other = null)
        {
            // A null log returns null, the same value used for a failed write.
            if (log == null)
            {
                Log.Error("[BattleLogData]AddLogAsync: log 为空");
                return null;
            }

            // The generated index is what the caller gets back on success.
            if (string.IsNullOrEmpty(index)) index = RadixHelper.UID(IdGenerater.GenerateId());

            // 移除临时统计字段 stat，绝对不能保存到数据库
            DData cleanLog = new DData();
            // Removing "stat" from a deep copy leaves the caller's log unchanged.
            cleanLog.CopyDeeply(log, true);
            cleanLog.Remove("stat");
            // Time stores game-clock seconds for reads; CreateAt in UTC is the field the Mongo
            // expiry filter uses.
            var record = new BattleLogRecord
            {
                Id = index,
                Time = DateMgr.Game.Now,
                CreateAt = DateTime.UtcNow,
                Log = cleanLog.ToBytes(),
                Other = other?.ToBytes(),
            };

            try
            {
                // Writes the record to the document whose Id equals index; any exception is logged
                // and turned into a null return.
                await Mongo.Log.ReplaceAsync<BattleLogRecord>(v => v.Id == index, record, true);
                return index;
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]写入 Mongo 失败 index={index}: {e}");
                return null;
            }
        }

        /// <summary>
        /// 异步读取战斗日志记录原始数据
        /// </summary>
        public static async ETTask<BattleLogRecord> GetRecordAsync(this BattleLogDataComponent self, string index)
        {
            if (string.IsNullOrEmpty(index)) return null;
            try
            {
                // Returns null for an empty index or on any read exception.
                return await Mongo.Log.FindAsync<BattleLogRecord>(v => v.Id == index, null, null);
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]读取 Mongo 失败 index={index}: {e}");
                return null;
            }
        }

        /// <summary>
        /// 异步读取战斗日志记录并组装为 DData
        /// </summary>
        public static async ETTask<DData> GetEntityDataAsync(this BattleLogDataComponent self, string index)
        {
            // The result holds "log", "Other" and "time"; a null or empty byte array omits its
            // key, but "time" is always set.
            BattleLogRecord record = await self.GetRecordAsync(index);
            if (record == null) return null;

            DData data = new DData();
            if (record.Log != null && record.Log.Length > 0)
            {
                data.SetData("log", DData.FromBytes(record.Log));
            }
            if (record.Other != null && record.Other.Length > 0)
            {
                data.SetData("Other", DData.FromBytes(record.Other));
            }
            data.SetInt("time", record.Time);
            return data;
        }

        /// <summary>
        /// 异步读取战斗日志
        /// </summary>
        public static async ETTask<DData> GetLogAsync(this BattleLogDataComponent self, string index)
        {
            BattleLogRecord record = await self.GetRecordAsync(index);
            // Null when the record is missing or its Log bytes are empty.
            if (record?.Log == null || record.Log.Length == 0) return null;
            return DData.FromBytes(record.Log);
        }

        /// <summary>
        /// 异步读取一批战斗日志
        /// </summary>
        public static async ETTask<List<DData>> GetLogsAsync(this BattleLogDataComponent self, List<string> indexes)
        {
            if (indexes == null || indexes.Count <= 0) return null;
            try
            {
                // All ids are fetched in one query using an In filter instead of one lookup per
                // id.
                List<BattleLogRecord> records = await Mongo.Log.FindManyAsync<BattleLogRecord>(
                    Builders<BattleLogRecord>.Filter.In(v => v.Id, indexes),
                    null, null, 500, 0);
                var recordDict = new Dictionary<string, BattleLogRecord>(records?.Count ?? 0);
                if (records != null)
                {
                    for (int i = 0; i < records.Count; i++)
                    {
                        // A repeated Id overwrites the earlier entry in the lookup.
                        recordDict[records[i].Id] = records[i];
                    }
                }

                var result = new List<DData>(indexes.Count);
                for (int i = 0; i < indexes.Count; i++)
                {
                    // Output follows the order of indexes, with null for each id that was not
                    // found or has no Log bytes.
                    recordDict.TryGetValue(indexes[i], out var r);
                    result.Add(r?.Log == null || r.Log.Length == 0 ? null : DData.FromBytes(r.Log));
                }
                return result;
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]批量读取 Mongo 失败：{e}");
                return null;
            }
        }

        /// <summary>
        /// 异步删除记录
        /// </summary>
        public static async ETTask<bool> RemoveAsync(this BattleLogDataComponent self, string index)
        {
            if (string.IsNullOrEmpty(index)) return false;
            try
            {
                long deleted = await Mongo.Log.DeleteAsync<BattleLogRecord>(v => v.Id == index);
                // True only when at least one document was deleted.
                return deleted > 0;
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]删除 Mongo 失败 index={index}: {e}");
                return false;
            }
        }

        /// <summary>
        /// 异步清除全部记录
        /// </summary>
        public static async ETTask<long> ClearAllAsync(this BattleLogDataComponent self)
        {
            try
            {
                // The empty filter matches every document; -1 on failure keeps an error distinct
                // from a count of 0.
                long removed = await Mongo.Log.DeleteManyAsync<BattleLogRecord>(Builders<BattleLogRecord>.Filter.Empty);
                return removed;
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]清理 Mongo 全部日志失败: {e}");
                return -1;
            }
        }

        /// <summary>
        /// 异步清理过期的战斗日志
        /// </summary>
        /// <returns>删除的记录数量，失败时返回 -1</returns>
        public static async ETTask<long> CleanupExpiredLogsAsync(this BattleLogDataComponent self)
        {
            try
            {
                // Example: at UTC noon on a given day, documents with CreateAt at or before noon
                // of the previous day are deleted.
                DateTime expireTime = DateTime.UtcNow.AddDays(-RetentionDays);
                FilterDefinition<BattleLogRecord> filter = Builders<BattleLogRecord>.Filter.Lte(v => v.CreateAt, expireTime);
                long removed = await Mongo.Log.DeleteManyAsync<BattleLogRecord>(filter);
                if (removed > 0)
                {
                    Log.Info($"[BattleLogData]自动清理过期 Mongo 记录 {removed} 条，保留天数: {RetentionDays}");
                }

                return removed;
            }
            catch (Exception e)
            {
                Log.Error($"[BattleLogData]清理过期 Mongo 记录失败: {e}");
                return -1;
            }
        }

        #endregion
    }
}
