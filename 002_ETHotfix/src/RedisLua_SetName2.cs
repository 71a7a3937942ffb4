/*
 * Reserves a name for a guid like RedisLua_SetName and maps guid to name, but keeps any previous
 * name reserved.
 */
using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_SetName2 : ARedisLua
    {
        protected override string LuaBody
        {
            get => @"
local result = redis.call('hsetnx', KEYS[1], ARGV[1], ARGV[2])
if result == 0 then
    return 1
end
redis.call('hset', KEYS[2], ARGV[2], ARGV[1])
return 0
";
        }
    }
}
