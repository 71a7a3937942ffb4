using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The play's data is loaded when the component starts, then its season timer runs on the game clock.
    /// </summary>
    [ObjectSystem]
    public class ZoneDanComponentAwakeSystem : AwakeSystem<ZoneDanComponent>
    {
        public override void Awake(ZoneDanComponent self)
        {
            StartAsync(self).Coroutine();
        }

        private static async ETVoid StartAsync(ZoneDanComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }
}
