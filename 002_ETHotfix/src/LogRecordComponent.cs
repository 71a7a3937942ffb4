/*
 * Keeps one log-record handler per record type and routes writes, clears and reads to it by type.
 * Awake and Load rebuild the handler table: they dispose the old handlers and create every
 * subclass of ALogRecordHandler the event system reports, keyed by its Type. Record turns
 * positional arguments into a DData and writes it asynchronously to the receiver's mailbox. The
 * new version is then sent as message 504 to that player, or broadcast when the receiver is the
 * shared "sysrole" mailbox. The inner MSG_G2G commands map a numeric role to a guid, with 0
 * meaning "sysrole".
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class LogRecordAwakeSystem : AwakeSystem<LogRecordComponent>
    {
        public override void Awake(LogRecordComponent self)
        {
            LogRecordComponentSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class LogRecordLoadSystem : LoadSystem<LogRecordComponent>
    {
        public override void Load(LogRecordComponent self)
        {
            LogRecordComponentSystem.Load(self);
        }
    }

    public static class LogRecordComponentSystem
    {
        public static void Awake(this LogRecordComponent self)
        {
            self.Load();
        }

        public static void Load(this LogRecordComponent self)
        {
            // Old handlers are disposed before the table is cleared, so a reload releases what
            // they hold before replacements are created.
            foreach (var item in self.Handlers)
                item.Value.Dispose();
            self.Handlers.Clear();
            var types = Game.EventSystem.GetSubclass(typeof(ALogRecordHandler));
            foreach (var type in types)
            {
                var handler = Activator.CreateInstance(type) as ILogRecordHandler;
                // Dictionary.Add throws on a repeated key, so two handler classes must not report
                // the same Type.
                self.Handlers.Add(handler.Type, handler);
            }
        }

        /// <summary>
        /// 获取类型对应的处理单元
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ILogRecordHandler Get(this LogRecordComponent self, string type)
        {
            // 特殊类型(多类型合并存储的)使用代表类型
            if (LogRecordType.IsDrawRecord(type)) type = "draw";

            // An unregistered type returns null. Record, Clear and the Load methods check for
            // this.
            if (self.Handlers.TryGetValue(type, out var hander)) return hander;
            return null;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <param name="args"></param>
        public static void Record(this LogRecordComponent self, string type, string guid, params object[] args)
        {
            var handler = self.Get(type);
            if (handler != null)
            {
                // 将参数列表转换为 DData 格式
                DData data = new();
                for (var i = 0; i < args.Length; i++)
                {
                    // Null arguments are skipped but still use up their index, so positions are
                    // kept. For args (5, null, 7), only the keys for indices 0 and 2 are set.
                    if (args[i] != null) data.Set(ParamKey.GetParam(i), args[i]);
                }

                // 写入
                WriteLog(handler, type, guid, data);
            }
        }

        public static void Clear(this LogRecordComponent self, string type, string guid, bool keekVersion = false)
        {
            // The null-conditional call makes an unregistered type a silent no-op.
            self.Get(type)?.Clear(type, guid, keekVersion);
        }

        public static async ETTask ClearAsync(this LogRecordComponent self, string type, string guid,
            bool keepVersion = false)
        {
            await self.Get(type).ClearAsync(type, guid, keepVersion);
        }

#region 系统日志操作

        /// <summary>
        /// 记录系统日志
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type"></param>
        /// <param name="args"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void RecordServer(this LogRecordComponent self, string type, params object[] args)
        {
            // System logs all go to the shared "sysrole" mailbox, which WriteLogAsync broadcasts
            // instead of sending to one player.
            Record(self, type, "sysrole", args);
        }

#endregion

        /// <summary>
        /// 读取日志记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="type"></param>
        /// <param name="clientVersion"></param>
        /// <returns></returns>
        public static async ETTask<DData> LoadRecords(this LogRecordComponent self, Role role,
            string type, long clientVersion)
        {
            var handler = self.Get(type);
            if (handler == null) return ResponseUtil.CommonError("Data_Error");
            string box = role.Guid;
            // Server-wide record types are read from the shared "sysrole" mailbox whatever role
            // asks.
            if (LogRecordType.IsServerRecord(type)) box = "sysrole";

            // 读取数据
            var mailbox = await handler.ReadRangeAsync(type, box, clientVersion);
            // Example: if the client already holds version 12 and the mailbox is at 12, only the
            // version is returned and no records are restored. If the mailbox is at 15, the
            // records are restored and included.
            if (mailbox.Datas == null || clientVersion >= mailbox.Version)
                return new DData("version", mailbox.Version);
            var data = await handler.Restore(mailbox.Datas);
            return new DData("version", mailbox.Version, "data", data);
        }

        /// <summary>
        /// 读取日志记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="guid">ID</param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static async ETTask<DData> LoadRecordsByGuid(this LogRecordComponent self, string guid,
            string type)
        {
            var handler = self.Get(type);
            if (handler == null) return ResponseUtil.CommonError("Data_Error");
            string box = guid;
            if (LogRecordType.IsServerRecord(type)) box = "sysrole";

            // 读取数据
            var mailbox = await handler.ReadRangeAsync(type, box, 0);
            // There is no client version here, so records are returned whenever the mailbox has
            // any data.
            if (mailbox.Datas == null) return new DData("version", mailbox.Version);
            var data = await handler.Restore(mailbox.Datas);
            return new DData("version", mailbox.Version, "data", data);
        }

        #region 记录处理

        /// <summary>
        /// 将数据写入记录器
        /// </summary>
        private static void WriteLog(ILogRecordHandler handler, string type, string receiver, DData data) =>
            WriteLogAsync(handler, type, receiver, data).Coroutine();

        private static async ETTask WriteLogAsync(ILogRecordHandler handler, string type, string receiver, DData data)
        {
            // The current game time is added only when the caller hasn't supplied a "time" entry.
            if (!data.ContainsKey("time")) data.Set("time", DateMgr.Game.Now);
            var version = await handler.WriteAsync(type, receiver, data);

            // 发送消息
            if (receiver == "sysrole")
            {
                // For the shared mailbox the new version goes out through Broadcast. For any other
                // receiver only that player gets message 504.
                SingleComponent<PlayerComponent>.Instance
                    .Broadcast(504, new DData("type", type, "version", version));
            }
            else
            {
                SingleComponent<PlayerComponent>.Instance
                    .Send(receiver, 504, new DData("type", type, "version", version));
            }
        }

        public static void SendRecordVersion(this LogRecordComponent self, Role role)
            => self.SendRecordVersionAsync(role.Guid).Coroutine();

        private static async ETTask SendRecordVersionAsync(this LogRecordComponent self, string guid)
        {
            // Two separate 504 messages are sent: first the player's own version hash, then the
            // shared "sysrole" one. Either is skipped when Redis returns null. Every value goes
            // through long.Parse, so a non-numeric field throws.
            var datas = await Redis.USER.GetHashAllAsync(RedisMailBox.GetVersionHash(guid), CancellationToken.None);
            if (datas != null)
            {
                var versions = new DData();
                // Each hash field name becomes a key in the versions map, holding that field's
                // parsed version.
                foreach (var item in datas) versions.Set(item.Key, long.Parse(item.Value));
                SingleComponent<PlayerComponent>.Instance
                    .Send(guid, 504, new DData("version", versions));
            }

            datas = await Redis.USER.GetHashAllAsync(RedisMailBox.GetVersionHash("sysrole"),
                CancellationToken.None);

            if (datas != null)
            {
                var versions = new DData();
                foreach (var item in datas) versions.Set(item.Key, long.Parse(item.Value));
                SingleComponent<PlayerComponent>.Instance
                    .Send(guid, 504, new DData("version", versions));
            }
        }

#endregion

#region 服务器历史记录清理

        public static ETTask<bool> CleanupAsync(this LogRecordComponent self, string type, string guid)
            => self.Get(type).CleanupAsync(type, guid);

#endregion

#region 内部命令机制

        public static async ETTask MSG_G2G_LOG_RECORD(this LogRecordComponent self, DData args)
        {
            string type = args.QueryString("type");
            object[] list = args.QueryArray<object>("list", false);
            long role = args.QueryLong("role");
            // A role of 0 selects the shared "sysrole" mailbox. Any other value is converted to
            // its guid with RadixHelper.UID.
            string guid = role != 0 ? RadixHelper.UID(role) : "sysrole";
            self.Record(type, guid, list);
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_CLEAR_LOG_RECORD(this LogRecordComponent self, DData args)
        {
            string type = args.QueryString("type");
            // This flag is passed to ClearAsync as keepVersion.
            bool verison = args.QueryBoolean("version");
            long role = args.QueryLong("role");
            string guid = role != 0 ? RadixHelper.UID(role) : "sysrole";
            await self.ClearAsync(type, guid, verison);
        }

#endregion
    }
}
