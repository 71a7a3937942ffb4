/*
 * Sends the BattleServerComponent's awake event to that component's own Awake method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class BattleServerAwakeSystem : AwakeSystem<BattleServerComponent>
    {
        public override void Awake(BattleServerComponent self)
        {
            self.Awake();
        }
    }
}
