using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The legions start with their component: its share task and log handlers (LegionSystem.Awake), then the legions
    /// of this dist read back from Redis and its zone time set (Init); no file ran either.
    /// </summary>
    [ObjectSystem]
    public class LegionComponentAwakeSystem : AwakeSystem<LegionComponent>
    {
        public override void Awake(LegionComponent self)
        {
            self.Awake();
            self.Init().Coroutine();
        }
    }
}
