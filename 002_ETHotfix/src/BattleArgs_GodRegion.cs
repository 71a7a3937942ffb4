/*
 * Serves both the GodRegion_Link and GodRegion_Field kinds through two BattleKind attributes. Both
 * kinds use direct checking, 180 seconds, and the player's stored enemy looked up by the current
 * battleType.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.GodRegion_Link)]
    [BattleKind(BattleKind.GodRegion_Field)]
    public class BattleArgs_GodRegion : BaseBattleArgs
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
