/*
 * Hooks ChargeServerComponent into the framework's awake and load callbacks, each forwarding to
 * the matching method in ChargeServerComponentSystem.
 */
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ChargeServerAwakeSystem : AwakeSystem<ChargeServerComponent>
    {
        public override void Awake(ChargeServerComponent self)
        {
            ChargeServerComponentSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class ChargeServerLoadSystem : LoadSystem<ChargeServerComponent>
    {
        public override void Load(ChargeServerComponent self)
        {
            ChargeServerComponentSystem.Load(self);
        }
    }
}
