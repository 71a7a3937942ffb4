using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The wild roar loads its data, then starts its timer; a reload points the timer at the reloaded handler.
    /// </summary>
    [ObjectSystem]
    public class WildRoarComponentAwakeSystem : AwakeSystem<WildRoarComponent>
    {
        public override void Awake(WildRoarComponent self)
        {
            self.Awake();
            Start(self).Coroutine();
        }

        private static async ETVoid Start(WildRoarComponent self)
        {
            await self.Init();
            self.Ready();
        }
    }

    [ObjectSystem]
    public class WildRoarComponentLoadSystem : LoadSystem<WildRoarComponent>
    {
        public override void Load(WildRoarComponent self)
        {
            self.Load();
        }
    }
}
