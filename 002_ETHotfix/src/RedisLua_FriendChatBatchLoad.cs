using ETModel;

namespace ETHotfix
{
    [RedisLua]
    public class RedisLua_FriendChatBatchLoad : ARedisLua
    {
        /// <summary>
        /// KEYS: the role and a JSON object of friend guid to the version the client holds. As
        /// RedisLua_FriendChatLoad for each friend, keyed by guid; friends with no chat are left out,
        /// and nothing is returned when none has one.
        /// </summary>
        protected override string LuaBody => @"
local args = cjson.decode(KEYS[2])
local output = {}
local found = false
for guid, ver in pairs(args) do
    local version = redis.call('hget', KEYS[1] .. ':fcv', guid)
    if version then
        version = tonumber(version)
        local item = { version = version }
        local count = version - (tonumber(ver) or 0)
        if count > 0 then
            local list = redis.call('lrange', KEYS[1] .. ':fc:' .. guid, -count, -1)
            if #list > 0 then
                item['list'] = list
            end
        end
        output[guid] = item
        found = true
    end
end
if not found then
    return nil
end
return cjson.encode(output)
";
    }
}
