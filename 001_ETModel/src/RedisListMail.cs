/*
 * Stores a mailbox's messages per type in a Redis list capped at Capacity entries, plus a
 * per-mailbox version hash that holds, for each type, how many messages have ever been written.
 * Each message is addressed by its version number: writes push to the tail and raise the counter,
 * so the newest entry carries the current version and an index maps to list position index -
 * version - 1. Every operation builds its key arrays here and runs one of the RedisLua_*ListMail
 * scripts. Awake must run first so that Type and Capacity are set.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETModel
{
    /// <summary>
    /// Passes the database type, mail type and capacity to the component's Awake.
    /// </summary>
    [ObjectSystem]
    public class RedisListMailAwakeSystem : AwakeSystem<RedisListMailComponent, string, string, int>
    {
        public override void Awake(RedisListMailComponent self, string dbType, string mailType, int capacity)
        {
            self.Awake(dbType, mailType, capacity);
        }
    }

    public class RedisListMailComponent : RedisMailBox
    {
        /// <summary>
        /// Kept as a string because it goes straight into the script key arrays; it is the most
        /// entries the list keeps.
        /// </summary>
        public string Capacity;
        /// <summary>
        /// {Type, Capacity} arrays built once in Awake and reused when callers pass no type; they
        /// are not rebuilt if Type is changed later.
        /// </summary>
        private string[] lua_ReadKeys;
        private string[] lua_WriteKeys;

        public void Awake(string dbType, string mailType, int capacity)
        {
            DBType = dbType;
            Type = mailType;
            Capacity = capacity.ToString();
            lua_ReadKeys = new string[] { Type, Capacity };
            lua_WriteKeys = new string[] { Type, Capacity };
        }

        #region callable

        public override ETTask<long> WriteAsync(string mailbox, string content, string type = null)
        {
            if (type == null)
            {
                type = Type;
            }
            // The order matches RedisLua_SetListMail: list id, version hash, hash field (the
            // type), capacity. The returned long is the version given to this content.
            string[] keys = new string[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type, Capacity };
            string[] args = new string[] { content };
            return Redis.EvalAsIntAsync("RedisLua_SetListMail", keys, args);
        }

        public override ETTask<long> WriteMultiAsync(string mailbox, string[] contents, string type = null)
        {
            if (type == null)
            {
                type = Type;
            }
            string[] keys = new string[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type, Capacity };
            // All contents are pushed in one script call, so they get consecutive versions and the
            // result is the last one; e.g. version 4 plus three contents gives 5, 6, 7 and returns
            // 7.
            return Redis.EvalAsIntAsync("RedisLua_SetListMail", keys, contents);
        }

        /// <summary>
        ///     验证缓存中 index 是否存在。
        /// </summary>
        public override async ETTask<bool> ContainsAsync(string mailbox, string index, string type = null)
        {
            // Type and capacity go in the first array and the list and version-hash ids in the
            // second, the layout the contains script reads. Only the range is checked: the result
            // is true when index lies between 1 and the current version and within the last
            // Capacity versions.
            string[] keys = type == null ? lua_ReadKeys : new string[] { type, Capacity };
            string[] args = new string[] { GetHashId(mailbox, type ?? Type), GetVersionHash(mailbox), index };
            return (await Redis.EvalAsIntAsync("RedisLua_ContainsListMail", keys, args)) == 1;
        }

        /// <summary>
        ///     读取缓存。
        /// </summary>
        public override async ETTask<string> ReadAsync(string mailbox, string index, string type = null)
        {
            // The variable names are the other way round, but as in ContainsAsync the
            // type/capacity array is passed first. The script returns '' when there is no version,
            // the index is not yet written, or the entry was trimmed out.
            string[] keys = new string[] { GetHashId(mailbox, type ?? Type), GetVersionHash(mailbox), index };
            string[] args = type == null ? lua_ReadKeys : new string[] { type, Capacity };
            return await Redis.EvalAsStringAsync("RedisLua_ReadListMail", args, keys);
        }

        /// <summary>
        ///     找到了所有内容就不会有 null。      
        /// </summary>
        public override ETTask<List<string>> ReadMultiAsync(string mailbox, string[] list, string type = null)
        {
            if (type == null)
            {
                type = Type;
            }
            // The result has one element per requested index, in the same order; indices outside
            // the kept range come back as ''.
            string[] keys = new string[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type, Capacity };
            return Redis.EvalAsListAsync("RedisLua_ReadMultiListMail", keys, list);
        }

        /// <summary>
        ///     <fromVer> 范围内的数据列表。
        /// </summary>
        public override async ETTask<RedisMailData> ReadRangeAsync(string mailbox, long fromVer, string type = null)
        {
            // fromVer is the last version the caller already holds; the script returns the entries
            // after it, as far as the capped list still has them.
            string[] keys = new string[] { GetHashId(mailbox, type ?? Type), GetVersionHash(mailbox), fromVer.ToString() };
            string[] args = type == null ? lua_ReadKeys : new string[] { type, Capacity };
            string redisText = await Redis.EvalAsStringAsync("RedisLua_LoadListMail", args, keys);
            return Restore(redisText);
        }

        public override async ETTask DeleteAsync(string mailbox, string index, string type = null)
        {
            // Deleting blanks the slot with '' instead of removing it, so list positions stay
            // aligned with version numbers.
            string[] keys = type == null ? lua_WriteKeys : new string[] { type, Capacity };
            string[] args = new string[] { GetHashId(mailbox, type ?? Type), GetVersionHash(mailbox), index };
            await Redis.EvalAsIntAsync("RedisLua_DeleteListMail", keys, args);
        }

        public override async ETTask DeleteMultiAsync(string mailbox, string[] list, string type = null)
        {
            if (list == null || list.Length == 0)
            {
                return;
            }
            if (type == null)
            {
                type = Type;
            }
            string[] keys = new string[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type, Capacity };
            await Redis.EvalAsIntAsync("RedisLua_DeleteMultiListMail", keys, list);
        }

        public override async ETTask UpdateAsync(string mailbox, string index, string content, string type = null)
        {
            // As in ReadAsync, index and content are in the array passed second and type/capacity
            // in the one passed first. An index outside the kept range leaves the list unchanged.
            string[] keys = new string[] { GetHashId(mailbox, type ?? Type), GetVersionHash(mailbox), index, content };
            string[] args = type == null ? lua_WriteKeys : new string[] { type, Capacity };
            await Redis.EvalAsIntAsync("RedisLua_UpdateListMail", args, keys);
        }

        public override async ETTask UpdateMultiAsync(string mailbox, Dictionary<string, string> pairs, string type = null)
        {
            if (pairs == null || pairs.Count <= 0)
            {
                return;
            }
            // Flattens the pairs into index, content, index, content, and so on, which the update
            // script walks two at a time.
            int iCounter = 0;
            string[] args = new string[pairs.Count * 2];
            foreach (var pair in pairs)
            {
                args[iCounter++] = pair.Key;
                args[iCounter++] = pair.Value;
            }
            if (type == null)
            {
                type = Type;
            }
            string[] keys = new string[] { GetHashId(mailbox, type), GetVersionHash(mailbox), type, Capacity };
            await Redis.EvalAsIntAsync("RedisLua_UpdateMultiListMail", keys, args);
        }

        #endregion

        /// <summary>
        /// Turns the script's JSON into RedisMailData. Null text, meaning no version is stored,
        /// gives an object with nothing set; otherwise Version is set and, when a list is present,
        /// each element is keyed by its version. The last element carries the current version, so
        /// version 10 with three elements gives keys "8", "9", "10".
        /// </summary>
        RedisMailData Restore(string text)
        {
            RedisMailData mailData = new RedisMailData();
            if (text != null)
            {
                DData ret = DData.FromRedis(text);
                long version = ret.QueryLong("version", 0);
                mailData.Version = version;
                var list = ret.QueryStringArray("list", false);
                if (list != null)
                {
                    int listNum = list.Length;
                    mailData.Datas = new Dictionary<string, string>(listNum);
                    for (int i = listNum - 1; i >= 0; i--)
                    {
                        // i counts back from the newest entry: i = 0 picks list[listNum - 1],
                        // keyed by version itself.
                        mailData.Datas[(version - i).ToString()] = list[listNum - i - 1];
                    }
                }
            }
            return mailData;
        }
    }

}
