using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class CollectionUtil
    {
        /// <summary>
        /// The element attributes a unit's random arrow attribute is picked from (UnitData.AtkAttr):
        /// the four elements of UnitAttr.
        /// </summary>
        public List<int> UnitAttrs { get; } = new List<int>
        {
            (int)UnitAttr.Fire, (int)UnitAttr.Frozen, (int)UnitAttr.Electric, (int)UnitAttr.Poison
        };

        /// <summary>
        /// The tactics that follow the auto-battle switch: every one up to CostSpeed but AutoBattle
        /// itself, the ones BattleInfo.SetTacticsSetAuto switches together.
        /// </summary>
        public bool IsAuto(TacticsSet tactics)
        {
            return tactics != TacticsSet.AutoBattle && tactics <= TacticsSet.CostSpeed;
        }
    }
}
