using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The daily boss starts on the current boss cycle.
    /// </summary>
    [ObjectSystem]
    public class DailyBossComponentAwakeSystem : AwakeSystem<DailyBossComponent>
    {
        public override void Awake(DailyBossComponent self)
        {
            self.Awake();
        }
    }
}
