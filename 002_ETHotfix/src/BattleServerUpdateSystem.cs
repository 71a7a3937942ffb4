/*
 * Sends each BattleServerComponent update tick to that component's own Update method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class BattleServerUpdateSystem : UpdateSystem<BattleServerComponent>
    {
        public override void Update(BattleServerComponent self)
        {
            self.Update();
        }
    }
}
