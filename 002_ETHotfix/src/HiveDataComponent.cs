/*
 * Registers systems for HiveDataComponent: awake does nothing, and each load passes the component
 * to HA.Load.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class HiveDataAwakeSystem : AwakeSystem<HiveDataComponent>
    {
        public override void Awake(HiveDataComponent self)
        {
        }
    }

    [ObjectSystem]
    public class HiveDataLoadSystem : LoadSystem<HiveDataComponent>
    {
        public override void Load(HiveDataComponent self)
        {
            HA.Load(self);
        }
    }
}
