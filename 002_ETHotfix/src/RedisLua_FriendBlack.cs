using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendBlack : ARedisLua
    {
        /// <summary>
        /// The role's hashes after its guid (blacklist, requests), then the blacklist limit.
        /// </summary>
        public static readonly string[] KEYS = { "b:fb", "b:fa", FriendExtension.MAX_BLACK.ToString() };

        /// <summary>
        /// ARGV: the role, the blocked player and its bag. -1 when the blacklist is full; otherwise the
        /// player is blocked, its request (if any) dropped, and 1 returned when a request was dropped,
        /// else 0 (FriendComponentSystem.CMD_FRIEND_BLACK).
        /// </summary>
        protected override string LuaBody => @"
local black = ARGV[1] .. ':' .. KEYS[1]
local apply = ARGV[1] .. ':' .. KEYS[2]
if redis.call('hexists', black, ARGV[2]) == 0 and redis.call('hlen', black) >= tonumber(KEYS[3]) then
    return -1
end
redis.call('hset', black, ARGV[2], ARGV[3])
return redis.call('hdel', apply, ARGV[2])
";
    }
}
