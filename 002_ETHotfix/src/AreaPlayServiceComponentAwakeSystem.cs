using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The area server's play service proxies are made and loaded when the component starts, then
    /// started.
    /// </summary>
    [ObjectSystem]
    public class AreaPlayServiceComponentAwakeSystem : AwakeSystem<AreaPlayServiceComponent>
    {
        public override void Awake(AreaPlayServiceComponent self)
        {
            StartAsync(self).Coroutine();
        }

        private static async ETVoid StartAsync(AreaPlayServiceComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }
}
