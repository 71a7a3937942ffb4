/*
 * Lode battles never ask for a check and are limited to 180 seconds. FillData records a fixed cpt
 * of 70000, a challenge level, the lode id and the lode's current level.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Lode : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            return BattleCheckKind.None;
        }
        
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var id = args.QueryInt("id");
            var lodeEns = player.Lodes.Get(id);
            // The config is read for the next level: a lode at Level 3 uses the level-4 config's
            // Challenge as lv, while llv still records 3.
            var lodeConfig = LodeEnsExtension.GetLodeConfig(lodeEns, lodeEns.Level + 1);
            var lvl = lodeConfig.Challenge;
            DData db = new DData();
            const int CPT = 70000;
            db.SetInt("cpt", CPT);
            db.SetInt("lv", lvl);

            db.SetInt("lid", id);
            db.SetInt("llv", lodeEns.Level);

            return db;
        }
    }
}
