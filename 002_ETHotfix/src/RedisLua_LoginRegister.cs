/*
 * Counts a registration for one dist in Redis and marks the account as registered there; it
 * refuses with -1 when the count exceeds the limit and the account is not exempt.
 */
using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_LoginRegister: ARedisLua
    {
        protected override string LuaBody => @"
local limit = tonumber(ARGV[2])
local text = redis.call('hget', KEYS[1], ARGV[1])
local count = tonumber(text or 0) + 1
if count > limit then
    local state = tonumber(ARGV[3])
    if state == 0 then
        return -1
    end
end
redis.call('hset', KEYS[1], ARGV[1], count)
redis.call('hset', KEYS[2], ARGV[1], '')
return count
";
    }
}
