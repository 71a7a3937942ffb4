/*
 * Forwards the framework's load event for an activity component to ActivityComponentSystem.Load,
 * passing true.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ActivityLoadSystem : LoadSystem<ActivityComponent>
    {
        public override void Load(ActivityComponent self)
        {
            ActivityComponentSystem.Load(self, true);
        }
    }
}
