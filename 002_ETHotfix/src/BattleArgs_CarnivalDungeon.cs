/*
 * Carnival dungeon battles report NeedLog false, ask for a direct check and are limited to 180
 * seconds. FillData looks up the activity by the client's id and records its group as lv, its ID
 * as tId and its ProgValue2 as dNo.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_CarnivalDungeon : BaseBattleArgs
    {
        public override bool NeedLog => false;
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
            var gType = player.Role.GetTheme<CarnivalDungeon>(args.QueryInt("id"));
            DData db = new DData();
            db.SetInt("lv", gType.GetGroup());
            db.SetInt("tId", gType.ID);
            db.SetInt("dNo", gType.ProgValue2);
            return db;
        }
    }
}
