/*
 * Registers object systems that forward the framework's Awake and Update callbacks for BattleMgr
 * to its own Awake and Update methods.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class BattleMgrAwakeSystem : AwakeSystem<BattleMgr>
    {
        public override void Awake(BattleMgr self)
        {
            self.Awake();
        }
    }
    [ObjectSystem]
    public class BattleMgrUpdateSystem : UpdateSystem<BattleMgr>
    {
        public override void Update(BattleMgr self)
        {
            self.Update();
        }
    }
}
