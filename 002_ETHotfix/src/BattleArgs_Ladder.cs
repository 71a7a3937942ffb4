/*
 * Ladder battles are limited to 180 seconds; FillData sets the player's stored enemy as eteam and
 * adds no fill of its own.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Ladder : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            // Only every third battle is checked, counting the current one: a BattleCount of 2
            // gives 3 and a direct check, while 0 or 1 give None.
            var count = player.LadderInfo.BattleCount + 1;
            if (count % 3 != 0) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            return null;
        }
    }
}
