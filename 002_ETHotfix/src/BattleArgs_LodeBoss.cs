/*
 * Lode boss fights are limited to 180 seconds. FillData records the player's chapter, the boss
 * config's LevelId and the client's id.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_LodeBoss : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            // Only wins whose id minus 100 is a positive multiple of 5 are checked: ids 105 and
            // 110 qualify, while 100 and 103 do not.
            var id = args.QueryInt("id") - 100;
            if (id <= 0 || id % 5 != 0) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }
        
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var id = args.QueryInt("id");
            var lodeConfig = LodeBossConfigCategory.Instance.Get(id);
            DData db = new DData();
            db.SetInt("cpt", player.Profile.BattleChapter);
            db.SetInt("lv",lodeConfig.LevelId);
            db.SetInt("cid", id);

            return db;
        }
    }
}
