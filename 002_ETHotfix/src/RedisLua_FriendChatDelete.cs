using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendChatDelete : ARedisLua
    {
        /// <summary>
        /// KEYS: the role and the friend. Drops the chats with the friend and their version.
        /// </summary>
        protected override string LuaBody => @"
redis.call('del', KEYS[1] .. ':fc:' .. KEYS[2])
redis.call('hdel', KEYS[1] .. ':fcv', KEYS[2])
return 0
";
    }
}
