using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendChatInsert : ARedisLua
    {
        /// <summary>
        /// KEYS: the role, the friend and the chat's text. The chat goes at the end of the role's list
        /// with the friend ("guid:fc:friend", the newest 50 kept; the key and the count are guessed),
        /// and the chat version of the friend in "guid:fcv" grows by one and is returned.
        /// </summary>
        protected override string LuaBody => @"
local list = KEYS[1] .. ':fc:' .. KEYS[2]
redis.call('rpush', list, KEYS[3])
redis.call('ltrim', list, -50, -1)
return redis.call('hincrby', KEYS[1] .. ':fcv', KEYS[2], 1)
";
    }
}
