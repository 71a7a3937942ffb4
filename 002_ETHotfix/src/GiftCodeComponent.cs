/*
 * Runs GiftCodeComponentSystem.Load both when the component awakes and on each load callback, so
 * gift data and channel handlers are set up either way.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class GiftCodeAwakeSystem : AwakeSystem<GiftCodeComponent>
    {
        public override void Awake(GiftCodeComponent self)
        {
            GiftCodeComponentSystem.Load(self);
        }
    }
    
    [ObjectSystem]
    public class GiftCodeLoadSystem : LoadSystem<GiftCodeComponent>
    {
        public override void Load(GiftCodeComponent self)
        {
            GiftCodeComponentSystem.Load(self);
        }
    }
}
