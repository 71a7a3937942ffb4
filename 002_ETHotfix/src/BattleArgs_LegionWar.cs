/*
 * Legion war battles ask for a direct check and are limited to 180 seconds. FillData sets the
 * player's stored enemy as eteam and returns a fill with the legion's mop-up level and the
 * client's star and pointId.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_LegionWar : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var legion = LegionSystem.GetZoneLegion(SingleComponent<LegionComponent>.Instance, player.Legion.Guid);
            DData data = new DData();
            data.SetInt("mopuplv", legion.LegionWar.MopUpLevel);
            data.SetInt("star", args.QueryInt("star"));
            data.SetInt("pointId", args.QueryInt("pointId"));

            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));

            return data;
        }
    }
}
