/*
 * Sends a shop component's awake event to ShopComponentSystem.Awake and its load event to
 * ShopComponentSystem.Load, passing true.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ShopAwakeSystem : AwakeSystem<ShopComponent>
    {
        public override void Awake(ShopComponent self)
        {
            ShopComponentSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class ShopLoadSystem : LoadSystem<ShopComponent>
    {
        public override void Load(ShopComponent self)
        {
            ShopComponentSystem.Load(self, true);
        }
    }
}
