/*
 * Registers awake and load hooks for the cup match component, each forwarding to the component's
 * own Awake or Load.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class CupMatchAwakeSystem : AwakeSystem<CupMatchComponent>
    {
        public override void Awake(CupMatchComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class CupMatchLoadSystem : LoadSystem<CupMatchComponent>
    {
        public override void Load(CupMatchComponent self)
        {
            self.Load();
        }
    }
}
