using System;

namespace ETModel
{
    /// <summary>
    /// Marks an ARedisLua script class; Redis registers every one under its class name at start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RedisLuaAttribute : Attribute
    {
    }
}
