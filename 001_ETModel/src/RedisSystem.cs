/*
 * When RedisComponent awakes, each entry in App.Redis is registered with Redis under its key.
 * Disposing the component runs the base disposal and then calls Redis.Cleanup.
 */
namespace ETModel
{
    #region 基础

    [ObjectSystem]
    public class RedisComponentSystem : AwakeSystem<RedisComponent>
    {
        public override void Awake(RedisComponent self)
        {
            this.LoadRedis(self);
        }

        private void LoadRedis(RedisComponent self)
        {
            foreach (var kv in App.Redis)
            {
                Redis.Register(kv.Key, kv.Value);
            }
        }
    }

    public class RedisComponent : SingleComponent<RedisComponent>
    {
        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Runs after base.OnDisposed, so cleanup happens last.
            Redis.Cleanup();
        }
    }
    #endregion
}
