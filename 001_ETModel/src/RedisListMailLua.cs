/*
 * Lua scripts for the capped, versioned Redis list behind RedisListMailComponent. Each script
 * reads the type's counter from the version hash and turns a message index into a negative list
 * position, index - version - 1, so -1 is the newest entry. A position is valid only if it is
 * negative and no further back than the capacity. Deletes and updates overwrite slots with lset
 * rather than removing them, so positions stay stable.
 */
using ETModel;

namespace ETModel
{
    [RedisLua]
    public class RedisLua_SetListMail : ARedisLua
    {
        /// <summary>
        /// Raises the counter by the number of values, appends them, then trims to the last
        /// capacity entries; e.g. capacity 3 after versions 1 to 5 keeps 3, 4, 5. Returns the new
        /// version.
        /// </summary>
        protected override string LuaBody => @"
local count = table.getn(ARGV)
local version = redis.call('hincrby', KEYS[2], KEYS[3], count)
redis.call('rpush', KEYS[1], unpack(ARGV))
local trimNum = tonumber(KEYS[4])
redis.call('ltrim', KEYS[1], -trimNum, -1)
return version
";
    }

    [RedisLua]
    public class RedisLua_ReadListMail : ARedisLua
    {
        /// <summary>
        /// Example: with version 10 and capacity 5, index 7 gives position -4, which is kept; index
        /// 4 gives -7, and -7 + 5 &lt; 0, so '' is returned.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', ARGV[2], KEYS[1])
if not version then
    return ''
end

version = tonumber(version)
local index  = tonumber(ARGV[3])
if index <= 0 or index > version then
    return ''
end
index = index - version - 1
if index + tonumber(KEYS[2]) < 0 then
    return ''
end
return redis.call('lindex', ARGV[1], index)
";
    }

    /// <summary> 批量读取 </summary>
    [RedisLua]
    public class RedisLua_ReadMultiListMail : ARedisLua
    {
        /// <summary>
        /// Returns one value per requested index in request order, with '' for any index out of
        /// range or for every index when no version exists.
        /// </summary>
        protected override string LuaBody => @"
local table = {}
local version = redis.call('hget', KEYS[2], KEYS[3])
if version then
    version = tonumber(version)
    local total = tonumber(KEYS[4])
    for k,v in ipairs(ARGV) do
        local index = tonumber(v) - tonumber(version) - 1
        if (index < 0) and (total + index >= 0) then
            table[k] = redis.call('lindex', KEYS[1], index)
        else
            table[k] = ''
        end
    end
else
    for k,v in ipairs(ARGV) do
        table[k] = ''
    end
end
return table
";
    }

    /// <summary>
    ///     KEY:
    ///         [ 1 ] key of verhash
    ///         [ 2 ] capacity
    ///     ARGV:
    ///         [ 1 ] mail id of datalist
    ///         [ 2 ] mail id of verhash
    ///         [ 3 ] request version
    /// </summary>
    [RedisLua]
    public class RedisLua_LoadListMail : ARedisLua
    {
        /// <summary>
        /// Returns nil when no version is stored, and only the version when the caller is already
        /// at or past it. Otherwise it reads the last currVersion - reqVersion entries, and lrange
        /// clamps that to the list when it exceeds the capacity.
        /// </summary>
        protected override string LuaBody => @"
local table = {}
local version = redis.call('hget', ARGV[2], KEYS[1])
if not version then
    return nil
end

local currVersion = tonumber(version)
local reqVersion  = tonumber(ARGV[3])
if reqVersion >= currVersion then
    table['version'] = currVersion
    return cjson.encode(table)
end
local count = currVersion - reqVersion
local list = redis.call('lrange', ARGV[1], -count, -1)
table['list'] = list
table['version'] = currVersion
return cjson.encode(table)
";
    }

    [RedisLua]
    public class RedisLua_DeleteListMail : ARedisLua
    {
        /// <summary>
        /// Returns 1 only when the slot was blanked, and 0 when there is no version or the index is
        /// outside the kept range.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', ARGV[2], KEYS[1])
if not version then
    return 0
end
local index =  tonumber(ARGV[3]) - tonumber(version) - 1
if index >= 0 then
    return 0
end
local total = tonumber(KEYS[2])
if total + index < 0 then
    return 0
end
redis.call('lset', ARGV[1], index, '')
return 1
";
    }

    [RedisLua]
    public class RedisLua_DeleteMultiListMail : ARedisLua
    {
        /// <summary>
        /// Out-of-range indices are skipped silently; returns 1 whenever a version exists.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', KEYS[2], KEYS[3])
if not version then
    return 0
end
version = tonumber(version)
local total = tonumber(KEYS[4])
for k,v in ipairs(ARGV) do
    local index = tonumber(v) - tonumber(version) - 1
    if (index < 0) and (total + index >= 0) then
        redis.call('lset', KEYS[1], index, '')
    end
end
return 1
";
    }

    [RedisLua]
    public class RedisLua_UpdateListMail : ARedisLua
    {
        protected override string LuaBody => @"
local version = redis.call('hget', ARGV[2], KEYS[1])
if not version then
    return 0
end
local index =  tonumber(ARGV[3]) - tonumber(version) - 1
if index >= 0 then
    return 0
end
local total = tonumber(KEYS[2])
if total + index < 0 then
    return 0
end
redis.call('lset', ARGV[1], index, ARGV[4])
return 1
";
    }

    [RedisLua]
    public class RedisLua_UpdateMultiListMail : ARedisLua
    {
        /// <summary>
        /// ARGV holds index/content pairs; pairs whose index is out of range are skipped.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', KEYS[2], KEYS[3])
if not version then
    return 0
end
version = tonumber(version)
local total = tonumber(KEYS[4])
local count = table.getn(ARGV)
for i = 1, count, 2 do
    local index = tonumber(ARGV[i]) - version - 1
    if (index < 0) and (total + index >= 0) then
        redis.call('lset', KEYS[1], index, ARGV[i + 1])
    end
end
";
    }

    [RedisLua]
    public class RedisLua_ContainsListMail : ARedisLua
    {
        /// <summary>
        /// version - index &lt; capacity is the same test as total + position &gt;= 0 in the other
        /// scripts. A slot blanked by a delete still reports 1.
        /// </summary>
        protected override string LuaBody => @"
local version = redis.call('hget', ARGV[2], KEYS[1])
if not version then
    return 0
end

version = tonumber(version)
local index  = tonumber(ARGV[3])
if index <= 0 or index > version then
    return 0
end
if (version - index) < tonumber(KEYS[2]) then
    return 1
end
return 0
";
    }
}
