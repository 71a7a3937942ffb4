using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Sorts a battle's unit ids in place by a score of each unit (BattleCompareUtil and the skill
    /// sorts): lower scores first. Each unit is scored once; with stable, units of equal score keep
    /// their order (a second sort keeps the first one's order among its ties).
    /// </summary>
    public static class BattleSortHelper
    {
        public static void SortQ(this ArrayX<long> units, BaseBattleField battleField, Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> score,
            SubUnit fromUnit, Fix3 fromPos, bool isNear = true, bool stable = false)
        {
            Sort(units, id => score(battleField, id, fromUnit, fromPos, isNear), stable);
        }

        public static void SortQ(ArrayX<long> units, BaseBattleField battleField, Func<BaseBattleField, long, long, ulong> score, long refId,
            bool stable = false)
        {
            Sort(units, id => score(battleField, id, refId), stable);
        }

        public static void SortQ(ArrayX<long> units, BaseBattleField battleField, Func<BaseBattleField, long, ulong> score, bool stable = false)
        {
            Sort(units, id => score(battleField, id), stable);
        }

        private static void Sort(ArrayX<long> units, Func<long, ulong> score, bool stable)
        {
            int count = units.Length;
            if (count <= 1)
            {
                return;
            }

            long[] ids = new long[count];
            ulong[] scores = new ulong[count];
            int[] order = new int[count];
            for (int i = 0; i < count; i++)
            {
                ids[i] = units[i];
                scores[i] = score(ids[i]);
                order[i] = i;
            }

            Array.Sort(order, (lhs, rhs) =>
            {
                int result = scores[lhs].CompareTo(scores[rhs]);
                return result != 0 || !stable ? result : lhs.CompareTo(rhs);
            });
            for (int i = 0; i < count; i++)
            {
                units[i] = ids[order[i]];
            }
        }
    }
}
