/*
 * Base for record handlers that keep log entries in a Redis mailbox picked at construction. The
 * mailbox is a capped list when LogRecordType reports Type as a list record, and a hash otherwise.
 * Reads and writes pass straight to it with the caller's type. Subclasses set Type and may rework
 * the write or restore steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public abstract class ALogRecordHandler : ILogRecordHandler, IDisposable
    {
        public abstract string Type { get; }
        public RedisMailBox MB { get; protected set; }

        public virtual void Dispose()
        {
            MB?.Dispose();
        }

        /// <summary>
        /// Type is read here in the base constructor, before any subclass constructor body runs, so
        /// an override must return a value that needs no subclass field.
        /// </summary>
        public ALogRecordHandler()
        {
            if (LogRecordType.IsListRecord(this.Type))
            {
                MB = ComponentFactory.Create<RedisListMailComponent, string, string, int>("User", this.Type, LogRecordType.GetListCapacity(this.Type));
            }
            else
            {
                MB = ComponentFactory.Create<RedisHashMailComponent, string, string>("User", this.Type);
            }
        }

        public virtual ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            return MB.WriteAsync(mailbox, data.ToRedis(), type);
        }

        public virtual ETTask<string> ReadAsync(string type, string mailbox, long index)
        {
            return MB.ReadAsync(mailbox, index, type);
        }

        public virtual ETTask<RedisMailData> ReadRangeAsync(string type, string mailbox, long fromVer)
        {
            return MB.ReadRangeAsync(mailbox, fromVer, type);
        }

        public void Clear(string type, string mailbox, bool keepVersion = false)
        {
            // Starts ClearAsync without awaiting it, so the caller returns before the Redis
            // removals finish.
            ClearAsync(type, mailbox, keepVersion).Coroutine();
        }

        public virtual async ETTask ClearAsync(string type, string mailbox, bool keepVersion = false)
        {

            // Both removals run together and are awaited before any message goes out.
            using (MultiTask task = MultiTask.Create())
            {
                if (!keepVersion)
                {
                    task.Add(MB.Redis.RemoveHashAsync(RedisMailBox.GetVersionHash(mailbox), type));
                }
                task.Add(MB.Redis.RemoveKeyAsync(RedisMailBox.GetHashId(mailbox, type)));
                await task.Run();
            }

            if (!keepVersion)
            {
                // The "sysrole" mailbox is notified through Broadcast; any other mailbox is sent
                // the same 504 message through Send.
                if (mailbox == "sysrole")
                {
                    SingleComponent<PlayerComponent>.Instance.Broadcast(504, new DData("type", type, "version", 0));
                }
                else
                {
                    SingleComponent<PlayerComponent>.Instance.Send(mailbox, 504, new DData("type", type, "version", 0));
                }
            }
        }

        public virtual async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            // Each hash field becomes a key of the result, with its value decoded by
            // DData.FromRedis; an empty dictionary gives an empty DData.
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                result.Set(item.Key, DData.FromRedis(item.Value));
            }
            await ETTask.CompletedTask;
            return result;
        }

        /// <summary>
        /// The default does nothing and reports false, so callers see no deletion unless a subclass
        /// overrides it.
        /// </summary>
        public virtual async ETTask<bool> CleanupAsync(string type, string mailbox)
        {
            await ETTask.CompletedTask;
            return false;
        }
    }
}
