/*
 * Forwards the framework's awake event for a charge component to ChargeComponentSystem.Awake.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ChargeAwakeSystem : AwakeSystem<ChargeComponent>
    {
        public override void Awake(ChargeComponent self)
        {
            ChargeComponentSystem.Awake(self);
        }
    }
}
