/*
 * Prepares TrialTower_Single battles like TrialTower_All but with GetStorey(..., true) and its own
 * chapter id. The storey and enemy wave select the enemy level, and the waves, caches and shape
 * are copied into the extra data.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.TrialTower_Single)]
    public class BattleArgs_TrialTowerSingle : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");

            //失败了的话,挑战完全没有问题的
            if (!isWin)
            {
                return BattleCheckKind.None;
            }

            // Only a win on a nonzero storey that is a multiple of 3 gets direct checking; storey
            // 3 is checked, storey 4 is not.
            var endlessLevel = TrialTowerExtension.GetStorey(player.TrialTowerInfo, true);
            if (endlessLevel == 0 || endlessLevel % 3 != 0)
            {
                return BattleCheckKind.None;
            }

            return BattleCheckKind.Direct;
        }


        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            var currStorey = TrialTowerExtension.GetStorey(player.TrialTowerInfo, true);
            var wave = args.QueryInt("PvpEnmeyWave");
            // The index is (storey - 1) * 12 + 1 + wave; storey 1 with wave 0 gives 1, and storey
            // 4 with wave 2 gives 39.
            var config =  SingleComponent<LevelHelper>.Instance.GetLevel(125000, (currStorey - 1) * 12 + 1 + wave);
            var idb = SingleComponent<LevelHelper>.Instance.GetLevelTeam(config);
            battleDb.SetData("eteam", idb);

            var ext = new DData();
            ext.SetInt("cpt", 125000);
            ext.SetInt("lv", currStorey);
            ext.Set("PvpEnmeyWave", wave);
            ext.Set("PvpMyMaxWave", args.QueryInt("PvpMyMaxWave"));
            ext.Set("PvpMyWave", args.QueryInt("PvpMyWave"));
            ext.Set("teamcache", args.QueryData("teamcache"));
            ext.Set("eteamcache", args.QueryData("eteamcache"));            
            ext.Set("Shape", args.QueryInt("Shape"));
            return ext;
        }
    }
}
