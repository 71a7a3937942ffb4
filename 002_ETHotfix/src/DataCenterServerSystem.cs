/*
 * Serves name lookups and name reservations for the data center. The command handlers read guid
 * and name from the request DData and go to the global Redis, where reservation runs a Lua script
 * over the name2guid and guid2name hashes so both directions change together.
 */
using ETModel;

namespace ETHotfix
{
    public static class DataCenterServerSystem
    {
        /// <summary>
        /// Passed as KEYS to the Lua scripts: KEYS[1] maps a name to its guid and KEYS[2] maps a
        /// guid to its name.
        /// </summary>
        private static string[] lua_NameKeys = {"name2guid", "guid2name"};

        public static async ETTask<DData> CMD_G2D_SET_NAME(this DataCenterServerComponent self, DData args)
        {
            var guid = args.QueryString("guid");
            var name = args.QueryString("name");
            // False means the name is already held by someone, which is reported as Name_Repeat.
            if (await self.TrySetName(guid, name))
            {
                return ResponseUtil.Success;
            }
            
            return ResponseUtil.CommonError("Name_Repeat");
        }

        public static async ETTask<DData> CMD_G2D_QUERY_NAME(this DataCenterServerComponent self, DData args)
        {
            var name = args.QueryString("name");
            // Name takes precedence: if both fields are present, only the guid for the name is
            // returned; if neither is present, the result is Data_Error.
            if (!string.IsNullOrEmpty(name))
            {
                var result2 = await self.GetGuidByName(name);
                return new DData("result", result2);
            }

            var guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result3 = await self.GetNameByGuid(guid);
                return new DData("result", result3);
            }

            return ResponseUtil.CommonError("Data_Error");
        }

        /// <summary>
        /// With delete set, RedisLua_SetName also releases the guid's previous name; by default,
        /// RedisLua_SetName2 only adds. Both scripts return 0 on success and 1 when the name is
        /// taken.
        /// </summary>
        public static async ETTask<bool> TrySetName(this DataCenterServerComponent self, string guid, string name,
            bool delete = false)
        {
            if (delete)
            {
                var result0 = await ETModel.Redis.GLOBAL.SafeEvalAsIntAsync("RedisLua_SetName", lua_NameKeys,
                    new string[] {name, guid});
                return result0 == 0;
            }

            var result = await ETModel.Redis.GLOBAL.SafeEvalAsIntAsync("RedisLua_SetName2", lua_NameKeys,
                new string[] {name, guid});
            return result == 0;
        }

        public static ETTask<string> GetNameByGuid(this DataCenterServerComponent self, string guid)
        {
            return ETModel.Redis.GetNameByGuid(guid);
        }

        public static ETTask<string> GetGuidByName(this DataCenterServerComponent self, string name)
        {
            return ETModel.Redis.GetGuidByName(name);
        }
    }
}
