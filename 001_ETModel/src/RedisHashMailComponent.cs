using System.Collections.Generic;

namespace ETModel
{
    [ObjectSystem]
    public class RedisHashMailAwakeSystem : AwakeSystem<RedisHashMailComponent, string, string>
    {
        public override void Awake(RedisHashMailComponent self, string dbType, string mailType)
        {
            self.Awake(dbType, mailType);
        }
    }

    /// <summary>
    /// Keeps a mailbox as a hash from version to content (RedisHashMailLua): each write takes the
    /// next version of the type in the version hash. A deleted entry is moved to the backup hash
    /// (the data hash's id and ":bak", a name of ours).
    /// </summary>
    public class RedisHashMailComponent : RedisMailBox
    {
        public void Awake(string dbType, string mailType)
        {
            this.DBType = dbType;
            this.Type = mailType;
        }

        public override ETTask<long> WriteAsync(string mailbox, string content, string type = null)
        {
            type ??= this.Type;
            return this.Redis.EvalAsIntAsync("RedisLua_SetHashMail", new[] { type }, new[] { GetHashId(mailbox, type), GetVersionHash(mailbox), content });
        }

        public override ETTask<long> WriteMultiAsync(string mailbox, string[] contents, string type = null)
        {
            type ??= this.Type;
            return this.Redis.EvalAsIntAsync("RedisLua_SetHashMailMulti", new[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type }, contents);
        }

        public override async ETTask<bool> ContainsAsync(string mailbox, string index, string type = null)
        {
            return await this.ReadAsync(mailbox, index, type) != null;
        }

        /// <summary>
        /// Null for a missing entry.
        /// </summary>
        public override ETTask<string> ReadAsync(string mailbox, string index, string type = null)
        {
            return this.Redis.GetHashAsync(GetHashId(mailbox, type ?? this.Type), index);
        }

        /// <summary>
        /// One text a index in order, null where the entry is missing.
        /// </summary>
        public override async ETTask<List<string>> ReadMultiAsync(string mailbox, string[] list, string type = null)
        {
            return new List<string>(await this.Redis.GetMultiHashAsync(GetHashId(mailbox, type ?? this.Type), list));
        }

        /// <summary>
        /// The version, and every entry when fromVer is below it; version 0 and no entries for a
        /// mailbox never written.
        /// </summary>
        public override async ETTask<RedisMailData> ReadRangeAsync(string mailbox, long fromVer, string type = null)
        {
            type ??= this.Type;
            string text = await this.Redis.EvalAsStringAsync("RedisLua_LoadHashMail", new[] { type }, new[] { GetHashId(mailbox, type), GetVersionHash(mailbox), fromVer.ToString() });
            RedisMailData mailData = new RedisMailData();
            if (text == null)
            {
                return mailData;
            }

            DData data = DData.FromRedis(text);
            mailData.Version = data.QueryLong("version", 0);
            string[] list = data.QueryStringArray("list", false);
            if (list != null)
            {
                mailData.Datas = new Dictionary<string, string>(list.Length / 2);
                for (int i = 0; i + 1 < list.Length; i += 2)
                {
                    mailData.Datas[list[i]] = list[i + 1];
                }
            }

            return mailData;
        }

        public override ETTask DeleteAsync(string mailbox, string index, string type = null)
        {
            return this.DeleteMultiAsync(mailbox, new[] { index }, type);
        }

        public override async ETTask DeleteMultiAsync(string mailbox, string[] list, string type = null)
        {
            if (list == null || list.Length == 0)
            {
                return;
            }

            string hashId = GetHashId(mailbox, type ?? this.Type);
            await this.Redis.EvalAsIntAsync("RedisLua_RemoveHashMailWithBackup", new[] { hashId, hashId + ":bak" }, list);
        }

        public override ETTask UpdateAsync(string mailbox, string index, string content, string type = null)
        {
            return this.UpdateMultiAsync(mailbox, new Dictionary<string, string> { { index, content } }, type);
        }

        public override async ETTask UpdateMultiAsync(string mailbox, Dictionary<string, string> pairs, string type = null)
        {
            if (pairs == null || pairs.Count == 0)
            {
                return;
            }

            string[] args = new string[pairs.Count * 2];
            int i = 0;
            foreach (KeyValuePair<string, string> pair in pairs)
            {
                args[i++] = pair.Key;
                args[i++] = pair.Value;
            }

            await this.Redis.EvalAsIntAsync("RedisLua_UpdateHashMail", new[] { GetHashId(mailbox, type ?? this.Type) }, args);
        }
    }

    /// <summary>
    ///     KEY:
    ///         [ 1 ] mail id of datahash
    ///     ARGV:
    ///         [ 1 ~ N ] index and content, one after the other
    /// </summary>
    [RedisLua]
    public class RedisLua_UpdateHashMail : ARedisLua
    {
        protected override string LuaBody => @"
return redis.call('hset', KEYS[1], unpack(ARGV))
";
    }
}
