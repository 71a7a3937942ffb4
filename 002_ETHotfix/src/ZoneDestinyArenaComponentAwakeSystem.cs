using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The play's data is loaded when the component starts, then its season timer runs on the game clock.
    /// </summary>
    [ObjectSystem]
    public class ZoneDestinyArenaComponentAwakeSystem : AwakeSystem<ZoneDestinyArenaComponent>
    {
        public override void Awake(ZoneDestinyArenaComponent self)
        {
            StartAsync(self).Coroutine();
        }

        private static async ETVoid StartAsync(ZoneDestinyArenaComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }
}
