/*
 * Load hook that passes each ZoneDestinyArenaComponent reload to
 * ZoneDestinyArenaComponentSystem.Load.
 */
using ETModel;
namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneDestinyArenaComponentLoadSystem : LoadSystem<ZoneDestinyArenaComponent>
    {
        public override void Load(ZoneDestinyArenaComponent self)
        {
            ZoneDestinyArenaComponentSystem.Load(self);
        }
    }
}
