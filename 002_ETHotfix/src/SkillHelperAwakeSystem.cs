/*
 * Forwards the framework's awake event for SkillHelper to its Awake method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class SkillHelperAwakeSystem : AwakeSystem<SkillHelper>
    {
        public override void Awake(SkillHelper self)
        {
            self.Awake();
        }
    }
}
