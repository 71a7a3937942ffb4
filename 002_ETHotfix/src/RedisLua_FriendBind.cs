using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendBind : ARedisLua
    {
        /// <summary>
        /// The role's hashes after its guid (friends, blacklist, requests), then the friend limit.
        /// </summary>
        public static readonly string[] KEYS =
        {
            RedisConst.KEY_USER_FRIEND, "b:fb", "b:fa", FriendExtension.MAX_FRIEND.ToString()
        };

        /// <summary>
        /// ARGV: the role, the new friend and the friend's bag. -1 already friends, -2 the list is
        /// full, -3 the friend is blocked (FriendComponentSystem.CMD_G2G_FRIEND_BIND); otherwise the
        /// friend is stored, the friend's own request dropped, and the friend count returned.
        /// </summary>
        protected override string LuaBody => @"
local friends = ARGV[1] .. ':' .. KEYS[1]
local black = ARGV[1] .. ':' .. KEYS[2]
if redis.call('hexists', friends, ARGV[2]) == 1 then
    return -1
end
if redis.call('hlen', friends) >= tonumber(KEYS[4]) then
    return -2
end
if redis.call('hexists', black, ARGV[2]) == 1 then
    return -3
end
redis.call('hset', friends, ARGV[2], ARGV[3])
redis.call('hdel', ARGV[1] .. ':' .. KEYS[3], ARGV[2])
return redis.call('hlen', friends)
";
    }
}
