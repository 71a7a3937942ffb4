/*
 * Trial battles never ask for a check and are limited to 180 seconds. FillData sets the player's
 * stored enemy for this battle type as eteam and returns a fill with the client's nodeId and
 * eventType.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Trial : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.None;
        }

        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            DData db = new DData();
            db.SetInt("nodeId", args.QueryInt("nodeId"));
            db.SetInt("eventType", args.QueryInt("eventType"));
            return db;
        }
    }
}
