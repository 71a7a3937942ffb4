using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendApply : ARedisLua
    {
        /// <summary>
        /// The role's hashes after its guid (friends, requests, blacklist), then the friend and request
        /// limits.
        /// </summary>
        public static readonly string[] KEYS =
        {
            RedisConst.KEY_USER_FRIEND, "b:fa", "b:fb", FriendExtension.MAX_FRIEND.ToString(), FriendExtension.MAX_APPLY.ToString()
        };

        /// <summary>
        /// ARGV: the role, the applicant and the request's bag. -1 already friends, -2 the role's list
        /// is full, -4 the applicant is blocked, -5 too many requests, -3 a request was already there
        /// (its bag is renewed); otherwise the request is stored and the request count (the apply
        /// version) returned. The codes are read from FriendComponentSystem.CMD_G2G_FRIEND_APPLY.
        /// </summary>
        protected override string LuaBody => @"
local friends = ARGV[1] .. ':' .. KEYS[1]
local apply = ARGV[1] .. ':' .. KEYS[2]
local black = ARGV[1] .. ':' .. KEYS[3]
if redis.call('hexists', friends, ARGV[2]) == 1 then
    return -1
end
if redis.call('hlen', friends) >= tonumber(KEYS[4]) then
    return -2
end
if redis.call('hexists', black, ARGV[2]) == 1 then
    return -4
end
if redis.call('hexists', apply, ARGV[2]) == 1 then
    redis.call('hset', apply, ARGV[2], ARGV[3])
    return -3
end
if redis.call('hlen', apply) >= tonumber(KEYS[5]) then
    return -5
end
redis.call('hset', apply, ARGV[2], ARGV[3])
return redis.call('hlen', apply)
";
    }
}
