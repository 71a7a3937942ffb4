/*
 * Reserves a name for a guid atomically and returns 1 if the name is already taken; on success it
 * also releases the guid's previous name from KEYS[1].
 */
using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_SetName : ARedisLua
    {
        protected override string LuaBody
        {
            get => @"
local result = redis.call('hsetnx', KEYS[1], ARGV[1], ARGV[2])
if result == 0 then
    return 1
end
local exist = redis.call('hget', KEYS[2], ARGV[2])
redis.call('hset', KEYS[2], ARGV[2], ARGV[1])
if exist then
    redis.call('hdel', KEYS[1], exist)
end
return 0
";
        }
    }
}
