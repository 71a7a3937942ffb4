/*
 * Passes each load event of BattleLogDataComponent on to BattleLogDataSystem.Load.
 */
using ETModel;
namespace ETHotfix
{
    [ObjectSystem]
    public class BattleLogDataComponentLoadSystem : LoadSystem<BattleLogDataComponent>
    {
        public override void Load(BattleLogDataComponent self)
        {
            BattleLogDataSystem.Load(self);
        }
    }
}
