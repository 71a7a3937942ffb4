using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendChatLoad : ARedisLua
    {
        /// <summary>
        /// KEYS: the role, the friend and the version the client holds. Nothing when there is no chat
        /// with the friend; else {"version", "list"} with the chats after the client's version (those
        /// still kept), "list" left out when there are none.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', KEYS[1] .. ':fcv', KEYS[2])
if not version then
    return nil
end
version = tonumber(version)
local result = { version = version }
local count = version - tonumber(KEYS[3])
if count > 0 then
    local list = redis.call('lrange', KEYS[1] .. ':fc:' .. KEYS[2], -count, -1)
    if #list > 0 then
        result['list'] = list
    end
end
return cjson.encode(result)
";
    }
}
