/*
 * A Redis Lua script that decides whether an account may enter a dist. It returns 100 to allow
 * entry, 101 when the dist is missing, 102 when the dist is full, or the dist's own state when
 * that state isn't 1.
 */
using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_DistCheckLogin : ARedisLua
    {
        public const int CODE_SUCC = 100;
        public const int CODE_NOT_EXIST = 101;
        public const int CODE_FULL = 102;

        /// <summary>
        /// KEYS[1] is the dist hash and ARGV holds the history hash, dist id and default limit. An
        /// account already in the dist's history passes even when the dist is full.
        /// </summary>
        protected override string LuaBody => @"
local content = redis.call('hget', KEYS[1], ARGV[2])
if not content then
    return 101
end
local dist = cjson.decode(content)
local state = tonumber(dist['s'])
if state ~= 1 then
    return state
end
local login = redis.call('hget', ARGV[1], ARGV[2])
if login then
    return 100
end
local register = dist['r'] or 0
local limit = tonumber(dist['l'] or 0)
if limit <= 0 then
    limit = tonumber(ARGV[3])
end
if limit <= register then
    return 102
end
return 100
";
    }
}
