using ETModel;

namespace ETModel
{
    /// <summary>
    /// Allocates the next version in the version hash and stores the content under that version in
    /// the data hash, returning the new version.
    /// </summary>
    [RedisLua]
    public class RedisLua_SetHashMail : ARedisLua
    {
        protected override string LuaBody => @"
local version = redis.call('hincrby', ARGV[2], KEYS[1], 1)
redis.call('hset', ARGV[1], version, ARGV[3])
return version
";
    }

    /// <summary>
    ///     PARAM:
    ///         [ 1 ~ N ] datas of string
    ///     KEY:
    ///         [ 1 ] mail id of datahash
    ///         [ 2 ] mail id of versionhash
    ///         [ 3 ] key of versionhash
    ///     RETURN:
    ///         current version after write
    /// </summary>
    [RedisLua]
    public class RedisLua_SetHashMailMulti : ARedisLua
    {
        /// <summary>
        /// Reserves count versions in one hincrby, then numbers the contents from version-count+1
        /// to version. With a stored version of 10 and three contents, the new version is 13 and
        /// the entries take 11, 12 and 13.
        /// </summary>
        protected override string LuaBody => @"
local count = table.getn(ARGV)
local version = redis.call('hincrby', KEYS[2], KEYS[3], count)
local args = {}
for i = 1, count do
    args[2 * i - 1] = version - count + i
    args[2 * i] = ARGV[i]
end
redis.call('hset', KEYS[1], unpack(args))
return version
";
    }

    /// <summary>
    ///     KEY:
    ///         [ 1 ] key of versionhash
    ///     ARGV:
    ///         [ 1 ] mail id of datahash
    ///         [ 2 ] mail id of versionhash
    ///         [ 3 ] request version
    /// </summary>
    [RedisLua]
    public class RedisLua_LoadHashMail : ARedisLua
    {
        /// <summary>
        /// A request at or above the current version returns only the version. Otherwise the whole
        /// data hash is returned as a flat field/value list, not just the newer entries.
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
if redis.call('exists', ARGV[1]) == 1 then
    local list = redis.call('hgetall', ARGV[1])
    table['list'] = list
end
table['version'] = currVersion
return cjson.encode(table)
";
    }

    /// <summary>
    ///     KEY:
    ///         [ 1 ] mail id of datahash
    ///         [ 2 ] backup id of datahash
    ///     ARGV:
    ///         [ 1 ~ N ] indices need to remove (int)  
    /// </summary>
    [RedisLua]
    public class RedisLua_RemoveHashMailWithBackup : ARedisLua
    {
        /// <summary>
        /// Copies only the indices that still have data into the backup hash before deleting them
        /// all. The hset is skipped when nothing matched, because hset with no field pairs fails.
        /// Returns how many entries were backed up.
        /// </summary>
        protected override string LuaBody => @"
local args = {}
local count = 0
local datas = redis.call('hmget', KEYS[1], unpack(ARGV))
for i,v in ipairs(datas) do
    if v then
        count = count + 1
        args[count * 2 - 1] = ARGV[i]
        args[count * 2] = v
    end
end
redis.call('hdel', KEYS[1], unpack(ARGV))
if count > 0 then
    redis.call('hset', KEYS[2], unpack(args))
end
return count
";
    }

}
