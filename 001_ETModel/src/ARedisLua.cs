namespace ETModel
{
    /// <summary>
    /// A Lua script run in Redis by its class name (RedisProxyComponent.EvalAs*Async).
    /// </summary>
    public abstract class ARedisLua
    {
        protected abstract string LuaBody { get; }

        public string Name => this.GetType().Name;

        public string Script => this.LuaBody;
    }
}
