using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneCupComponentAwakeSystem : AwakeSystem<ZoneCupComponent>
    {
        public override void Awake(ZoneCupComponent self)
        {
            self.Init().Coroutine();
        }
    }

    [ObjectSystem]
    public class ZoneCupComponentLoadSystem : LoadSystem<ZoneCupComponent>
    {
        public override void Load(ZoneCupComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// 跨服杯赛 on the zone: its data and its season timer (ZoneCupConfig's daily chain, whose state and
    /// start time the cup board and the dists read). What the zone does at each state of the chain is
    /// in no file, so the timer only keeps the state.
    /// </summary>
    public static class ZoneCupComponentSystem
    {
        public static async ETTask Init(this ZoneCupComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneCup>();
            self.Timer?.Dispose();
            self.Timer = ZoneCupConfig.CreateTimer();
            self.Timer.SetHandler(OnTimer).Start();
        }

        /// <summary>
        /// A hotfix reload points the timer at the reloaded handler.
        /// </summary>
        public static void Load(this ZoneCupComponent self)
        {
            self.Timer?.SetHandler(OnTimer);
        }

        private static void OnTimer(ChainTimer timer)
        {
        }
    }
}
