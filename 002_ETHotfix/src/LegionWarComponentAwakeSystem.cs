using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The legion war loads its data, then starts its week's timer; a reload points the timer at the reloaded handler.
    /// </summary>
    [ObjectSystem]
    public class LegionWarComponentAwakeSystem : AwakeSystem<LegionWarComponent>
    {
        public override void Awake(LegionWarComponent self)
        {
            self.Awake();
            Start(self).Coroutine();
        }

        private static async ETVoid Start(LegionWarComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }

    [ObjectSystem]
    public class LegionWarComponentLoadSystem : LoadSystem<LegionWarComponent>
    {
        public override void Load(LegionWarComponent self)
        {
            self.Load();
        }
    }
}
