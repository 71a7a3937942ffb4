/*
 * Prepares CastlePeak battles: direct checking, a 180-second cap, and an enemy team taken from the
 * player's stored enemy for the current battleType; FillData returns null, so no extra data is
 * produced.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.CastlePeak)]
    public class BattleArgs_CastlePeak : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            return null;
        }
    }
}
