using System.Collections.Generic;

namespace ETHotfix
{
    public partial class AttrConfig
    {
        /// <summary>
        /// The master's base attributes a summon takes over (灵气之域：绑定精神属性); guessed as the
        /// base attributes a unit's row grows (UnitData.RefreshGrowAttr).
        /// </summary>
        public static readonly HashSet<string> SummonBindAttrs = new HashSet<string> { "Hp", "Atn", "Int", "Def", "Res" };

        /// <summary>
        /// The summon attributes (AttrType's summon names) whose extended forms bind to a summon.
        /// </summary>
        public static readonly HashSet<string> SummonExtAttrs = new HashSet<string> { AttrType.SummonCrit, AttrType.SummonDamage };

        /// <summary>
        /// 战斗固定属性: the attribute is fixed into a battle team's units at the start instead of
        /// staying in the groups ("FixBattle" column: the name is guessed from the member).
        /// </summary>
        public bool FixBattle => this.QueryBoolean("FixBattle");

        public static bool CheckFixBattle(string key)
        {
            return AttrConfigCategory.Instance.GetConfig(key)?.FixBattle ?? false;
        }
    }
}
