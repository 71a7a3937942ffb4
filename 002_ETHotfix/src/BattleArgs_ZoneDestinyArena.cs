/*
 * Prepares ZoneDestinyArena battles in Battle-check mode; the enemy team comes from the request
 * when it carries one, and otherwise from the player's stored enemy for the current battleType.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.ZoneDestinyArena)]
    public class BattleArgs_ZoneDestinyArena : BaseBattleArgs
    {

        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Battle;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            // player is null-checked before the lookup, so this method also runs when no player
            // object is attached.
            if (args.QueryData("eteam") != null)
            {
                battleDb.SetData("eteam", args.QueryData("eteam"));
            }
            else if (player != null)
            {
                battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            }
            else
            {
                battleDb.SetData("eteam", args.QueryData("eteam"));
            }

            return null;
        }
    }
}
