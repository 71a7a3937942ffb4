/*
 * Manages a pool of unused numeric values running from 1000 up to Size. Values already taken are
 * kept as strings in a Redis set, and Size is stored under its own Redis key. Restore rebuilds the
 * pool at startup by skipping every value in that set. PopValue takes a value from the pool,
 * records it in the set, and grows the pool by STEP_SIZE once fewer than MIN_POOL_SIZE values
 * remain. Set writes that fail are kept in Dirties, and Save pushes them later. The same class
 * also maps role names and legion names to and from guids through paired Redis hashes and Lua
 * scripts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class NameComponentSystem
    {
        #region 统一调用

        /// <summary>
        /// Redis set of values already handed out, stored as strings.
        /// </summary>
        const string HASH_KEY = "Name:s";
        /// <summary>
        /// Redis key holding the current pool upper bound Size, stored as a string.
        /// </summary>
        const string SIZE_KEY = "Name:v";

        /// <summary>
        /// Number of new values added each time the pool is topped up.
        /// </summary>
        const int STEP_SIZE = 2000;
        /// <summary>
        /// The pool is topped up once it holds fewer than this many values.
        /// </summary>
        const int MIN_POOL_SIZE = 2000;
        /// <summary>
        /// Upper bound used when no Size is stored, or when the stored Size is 0.
        /// </summary>
        const int INIT_POOL_SIZE = 10000;

        #endregion

        #region 初始化还原

        public static ETTask Init(this NameComponent self)
        {
            return self.Restore();
        }

        private static async ETTask Restore(this NameComponent self)
        {
            // The stored string goes through Redis.Deserialize before int.Parse, so a non-numeric
            // value makes Init throw.
            string size = await Redis.COMMON.GetValueAsync(SIZE_KEY);
            if (!string.IsNullOrEmpty(size))
            {
                self.Size = int.Parse(Redis.Deserialize<string>(size));
            }

            if (self.Size == 0)
            {
                self.Size = INIT_POOL_SIZE;
            }

            // The taken-value set is loaded first, so Restore can leave those values out of the
            // pool.
            self.Restore(await Redis.COMMON.GetAllItemsFromSetAsync(HASH_KEY));
        }

        private static void Restore(this NameComponent self, HashSet<string> excludes)
        {
            // Candidates start at 1000, so smaller values never enter the pool. For example, with
            // Size 10000 and taken values {"1000","1005"}, the pool gets 8998 values.
            for (var i = 1000; i < self.Size; i++)
            {
                string text = i.ToString();
                if (!excludes.Contains(text))
                {
                    self.Datas.Add(i);
                }
            }
        }

        #endregion

        #region 文本池填充返回

        /// <summary>
        /// This only triggers a top-up; the top-up itself runs in the background and is not
        /// awaited.
        /// </summary>
        public static void Fill(this NameComponent self)
        {
            if (self.Datas.Count < MIN_POOL_SIZE)
            {
                self.DoFill().Coroutine();
            }
        }

        /// <summary>
        /// Size is advanced and the new values are added synchronously, before the Redis write is
        /// awaited. For example, Size 10000 adds 10000..11999 and sets Size to 12000; the values
        /// are appended on top of whatever remains in the pool.
        /// </summary>
        private static async ETVoid DoFill(this NameComponent self)
        {
            int offset = self.Size;
            self.Size += STEP_SIZE;
            for (int i = offset; i < self.Size; i++)
            {
                self.Datas.Add(i);
            }

            await Redis.COMMON.SafeSetValueAsync(SIZE_KEY, self.Size.ToString());
        }

        public static void AddValue(this NameComponent self, string value)
        {
            self.DoAddValue(value).Coroutine();
        }

        /// <summary>
        /// Only a failed set write is remembered, in Dirties, so that Save can push the value
        /// again.
        /// </summary>
        private static async ETVoid DoAddValue(this NameComponent self, string value)
        {
            try
            {
                await Redis.COMMON.SafeAddItemToSetAsync(HASH_KEY, value);
            }
            catch (Exception e)
            {
                self.Dirties.Add(value);
                Log.Error(e);
            }
        }

        public static ETTask Unload(this NameComponent self)
        {
            return self.Save();
        }

        /// <summary>
        /// Writes Size if it is positive, then adds every value in Dirties to the taken set in a
        /// single call.
        /// </summary>
        public static async ETTask Save(this NameComponent self)
        {
            if (self.Size > 0)
            {
                await Redis.COMMON.SafeSetValueAsync(SIZE_KEY, self.Size.ToString());
            }

            if (self.Dirties.Count > 0)
            {
                await Redis.COMMON.SafeAddRangeToSetAsync(HASH_KEY, self.Dirties.ToList());
            }
        }

        /// <summary>
        /// Returns up to count random values but does not remove them from the pool, so the same
        /// value can be offered to several callers. count is clamped to the pool size.
        /// </summary>
        public static List<int> GetValues(this NameComponent self, int count = 10)
        {
            return RandomX.I.SelectItems(self.Datas, Math.Min(count, self.Datas.Count));
        }

        /// <summary>
        /// Picks a random index, removes that value, records it as taken in Redis without waiting,
        /// and tops up the pool if it has become small.
        /// </summary>
        public static int PopValue(this NameComponent self)
        {
            int idx = RandomX.I.Next(self.Datas.Count);
            int result = self.Datas[idx];
            self.Datas.RemoveAt(idx);
            self.AddValue(result.ToString());
            self.Fill();
            return result;
        }

        /// <summary>
        /// Nothing happens if the value is not in the pool, so taking an already-taken value causes
        /// no extra Redis write.
        /// </summary>
        public static void PopValue(this NameComponent self, int value)
        {
            if (self.Datas.Remove(value))
            {
                self.AddValue(value.ToString());
                self.Fill();
            }
        }

        #endregion

        #region 角色名字

        /// <summary>
        /// Key pair passed to the name scripts: the name→guid hash first, then guid→name, the same
        /// hashes the getters below read.
        /// </summary>
        static string[] lua_NameKeys = { "name2guid", "guid2name" };
        /// <summary>
        /// delete = true runs RedisLua_SetName and otherwise runs RedisLua_SetName2. A script
        /// result of 0 counts as success.
        /// </summary>
        public static async ETTask<bool> TrySetName(this NameComponent self, string guid, string name, bool delete = false)
        {
            long rs;
            if (delete)
            {
                rs = await Redis.COMMON.SafeEvalAsIntAsync("RedisLua_SetName", lua_NameKeys, new[] { name, guid });
            }
            else
            {
                rs = await Redis.COMMON.SafeEvalAsIntAsync("RedisLua_SetName2", lua_NameKeys, new[] { name, guid });
            }

            if (rs == 0)
            {
                // On success, PlayerHelper.GetNameValue reads a number from the name. If it finds
                // one, that value is taken out of the pool so it is not offered again; int.Parse
                // throws if the text is not numeric.
                string number = SingleComponent<PlayerHelper>.Instance.GetNameValue(name);
                if (!string.IsNullOrEmpty(number))
                {
                    self.PopValue(int.Parse(number));
                }
            }

            return rs == 0;
        }

        public static ETTask<string> GetNameByGuid(this NameComponent self, string guid)
        {
            return Redis.COMMON.GetHashAsync("guid2name", guid);
        }

        public static ETTask<List<string>> GetNamesByGuid(this NameComponent self, string[] guids)
        {
            return Redis.COMMON.GetMultiHashAsync("guid2name", guids);
        }

        /// <summary>
        /// The keys of the guid→name hash are every guid that has a role name.
        /// </summary>
        public static async ETTask<string[]> GetAllRoleGuids(this NameComponent self)
        {
            var names = await Redis.COMMON.GetHashAllAsync("guid2name");
            return names.Keys.ToArray();
        }

        public static ETTask<string> GetGuidByName(this NameComponent self, string name)
        {
            return Redis.COMMON.GetHashAsync("name2guid", name);
        }

        public static ETTask<List<string>> GetGuidsByName(this NameComponent self, string[] names)
        {
            return Redis.COMMON.GetMultiHashAsync("name2guid", names);
        }

        #endregion

        #region 公会名字

        static string[] lua_LegionKeys = { "legion2guid", "guid2legion" };
        /// <summary>
        /// Uses the same two scripts as TrySetName but with the legion hashes. Unlike role names, a
        /// legion name does not touch the value pool.
        /// </summary>
        public static async ETTask<bool> TrySetLegion(this NameComponent self, string guid, string legion, bool delete = false)
        {
            long rs;
            if (delete)
                rs = await Redis.COMMON.SafeEvalAsIntAsync("RedisLua_SetName", lua_LegionKeys, new[] { legion, guid });
            else
                rs = await Redis.COMMON.SafeEvalAsIntAsync("RedisLua_SetName2", lua_LegionKeys, new[] { legion, guid });

            return rs == 0;
        }

        public static ETTask<string> GetLegionByGuid(this NameComponent self, string guid)
        {
            return Redis.COMMON.GetHashAsync("guid2legion", guid);
        }

        public static ETTask<List<string>> GetLegionsByGuid(this NameComponent self, string[] guids)
        {
            return Redis.COMMON.GetMultiHashAsync("guid2legion", guids);
        }

        public static async ETTask<string[]> GetAllLegionGuids(this NameComponent self)
        {
            var names = await Redis.COMMON.GetHashAllAsync("guid2legion");
            return names.Keys.ToArray();
        }

        public static ETTask<string> GetGuidByLegion(this NameComponent self, string legion)
        {
            return Redis.COMMON.GetHashAsync("legion2guid", legion);
        }

        public static ETTask<List<string>> GetGuidsByLegion(this NameComponent self, string[] legions)
        {
            return Redis.COMMON.GetMultiHashAsync("legion2guid", legions);
        }

        #endregion

        #region 公共指令

        /// <summary>
        /// Returns up to 10 pool values under key "v". They are not reserved, so two callers can
        /// receive the same value.
        /// </summary>
        public static async ETTask<DData> CMD_GET_RANDOM_NAME(this NameComponent self)
        {
            List<int> valueList = self.GetValues();
            return new DData("v", valueList);
        }

        #endregion
    }
}
