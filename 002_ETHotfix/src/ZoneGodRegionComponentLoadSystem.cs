/*
 * Registers a load system for ZoneGodRegionComponent, forwarding each Load call to
 * ZoneGodRegionComponentSystem.Load.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战区帝国象限
    /// </summary>
    [ObjectSystem]
    public class ZoneGodRegionComponentLoadSystem : LoadSystem<ZoneGodRegionComponent>
    {
        public override void Load(ZoneGodRegionComponent self)
        {
            ZoneGodRegionComponentSystem.Load(self);
        }
    }
}
