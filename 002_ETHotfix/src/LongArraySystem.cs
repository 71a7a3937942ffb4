/*
 * Runs LongArray.Filter with a predicate that matches only nonzero ids whose unit, looked up on
 * the battle field, exists and is dead; zero ids never match.
 */
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static class LongArraySystem
    {
        /// <summary>
        /// 只剩0则有效id为空，设置其他的为null
        /// </summary>
        /// <param name="self"></param>
        /// <param name="battleField"></param>
        public static void RefreshDieUnits(this LongArray self, BaseBattleField battleField)
        {
            self.Filter(unitId =>
            {
                if (unitId == 0)
                {
                    return false;
                }
                SubUnit unit = battleField.GetUnit(unitId, true);
                return unit != null && unit.IsDie;
            });
        }
    }
}
