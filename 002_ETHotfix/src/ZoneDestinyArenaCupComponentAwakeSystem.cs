using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The play's data is loaded when the component starts, then its season timer runs on the game clock.
    /// </summary>
    [ObjectSystem]
    public class ZoneDestinyArenaCupComponentAwakeSystem : AwakeSystem<ZoneDestinyArenaCupComponent>
    {
        public override void Awake(ZoneDestinyArenaCupComponent self)
        {
            StartAsync(self).Coroutine();
        }

        private static async ETVoid StartAsync(ZoneDestinyArenaCupComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }
}
