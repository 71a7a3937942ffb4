/*
 * Base for legion log handlers. Each subclass supplies a Type key, and the constructor gives it a
 * Redis list mailbox (with its configured capacity) or a Redis hash mailbox. Write stamps a time
 * and starts an async write that only the legion's master server may perform. The returned version
 * is raised on the legion and broadcast to members as message 1005. ClearAsync removes the type's
 * version field and data key concurrently, then rereads the version and broadcasts it. Restore
 * decodes raw Redis strings back into a DData.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public abstract class ALegionLogHandler : ILegionLogHandler
    {
        public abstract string Type { get; }

        public RedisMailBox MB { get; protected set; }

        public virtual void Dispose() => this.MB?.Dispose();

        public ALegionLogHandler()
        {
            // Type is abstract and read inside the base constructor, before any subclass
            // constructor body runs, so a subclass's Type must not depend on state set there.
            if (LegionLogRecordType.IsListRecord(Type))
            {
                var capacity = LegionLogRecordType.GetListCapacity(Type);
                MB = ETModel.ComponentFactory
                    .Create<RedisListMailComponent, string, string, int>("Common", Type, capacity);
            }
            else
            {
                MB = ETModel.ComponentFactory.Create<RedisHashMailComponent, string, string>("Common", Type);
            }
        }

        #region 消息机制

        public void Write(Legion legion, DData data)
        {
            if (!data.ContainsKey("time")) data.Set("time", DateMgr.Game.Now);
            // Returns before the Redis write and the broadcast have finished.
            this.WriteAsync(legion, data).Coroutine();
        }

        protected async ETVoid WriteAsync(Legion legion, DData data)
        {
            // Writes from a non-master server are logged and dropped, so nothing is stored or
            // broadcast.
            if (!legion.IsMaster)
            {
                Log.Error($"{nameof(WriteAsync)}跨服军团{legion.Name}/{legion.Guid}必须在创建区组进行操作：{data}");
                return;
            }

            var version = await WriteAsync(legion.Guid, data);
            // The legion's stored version only moves forward, so a lower version returned by a
            // slower write never overwrites a newer one.
            if (version > legion.GetLogRecordVersion(Type)) legion.SetLogRecordVersion(Type, version);

            // 发送消息
            legion.Broadcast(1005, new DData("type", Type, "version", version));
        }

        public virtual async ETTask<long> WriteAsync(string mailbox, DData data)
            => await this.MB.WriteAsync(mailbox, data.ToRedis(), null);

        public virtual async ETTask<string> ReadAsync(string mailbox, long index)
            => await this.MB.ReadAsync(mailbox, index, null);

        /* 军团消息类型使用 Maibox = guid，直接删除数据 */
        public void Clear(Legion legion, string mailbox) => this.ClearAsync(legion, mailbox).Coroutine();

        public virtual async ETTask ClearAsync(Legion legion, string mailbox)
        {
            if (!legion.IsMaster)
            {
                Log.Error($"{nameof(ClearAsync)}跨服军团{legion.Name}/{legion.Guid}必须在创建区组进行操作：{mailbox}");
                return;
            }

            using (var task = MultiTask.Create())
            {
                task.Add(MB.Redis.RemoveHashAsync(RedisMailBox.GetVersionHash(mailbox), Type));
                task.Add(MB.Redis.RemoveKeyAsync(RedisMailBox.GetHashId(mailbox, Type)));
                await task.Run();
            }

            // Unlike WriteAsync, the version is set as read, without comparison, so after a clear
            // it can go down.
            var version = await MB.GetVersionAsync(legion.Guid);
            legion.SetLogRecordVersion(Type, version);

            legion.Broadcast(1005, new DData("type", Type, "version", version));
        }

        public virtual async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            var result = new DData(datas.Count);
            // Each value is decoded on its own. Keys are copied unchanged into the result.
            foreach (var item in datas) result.Set(item.Key, DData.FromRedis(item.Value));
            await ETTask.CompletedTask;
            return result;
        }

        #endregion
    }
}
