using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The activity handlers are built when the component starts (a reload builds them again: ActivityLoadSystem).
    /// </summary>
    [ObjectSystem]
    public class ActivityComponentAwakeSystem : AwakeSystem<ActivityComponent>
    {
        public override void Awake(ActivityComponent self)
        {
            self.Init().Coroutine();
        }
    }
}
