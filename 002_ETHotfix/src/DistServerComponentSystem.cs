/*
 * Builds the dist server component's reader and writer executors from the "Dist" Redis pool size.
 * The Awake system forwards to the static setup, and the component answers login-history queries
 * by account.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class DistServerAwakeSystem : AwakeSystem<DistServerComponent>
    {
        public override void Awake(DistServerComponent self)
        {
            DistServerComponentSystem.Awake(self);
        }
    }

    public static class DistServerComponentSystem
    {
        public static void Awake(this DistServerComponent self)
        {
            var distRedis = App.Redis["Dist"];
            // Reader and Writer each get the pool size minus two, so a pool of 10 gives 8 each.
            self.Reader = new CorExecutor(distRedis.GetPoolSize() - 2);
            self.Writer = new CorExecutor(distRedis.GetPoolSize() - 2);
        }

        public static async ETTask<DData> CMD_P2D_QUERY_LOGIN_HISTORY(this DistServerComponent self, DData args)
        {
            // An account without a history answers an empty one (its readers take it as "no role").
            DData result = await Redis.GetHistory(args.QueryString("account"));
            return result ?? new DData();
        }
    }
}
