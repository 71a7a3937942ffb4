/*
 * Prepares HolyVault battles from the player's HolyVault difficulty and level, which pick both the
 * enemy level config and the HolyVault config. The enemy team is marked as a robot, and a star
 * buff chosen by p3 may be attached to it.
 */
using ETModel;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    [BattleKind(BattleKind.HolyVault)]
    public class BattleArgs_HolyVault : BaseBattleArgs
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
            DData ext = new DData();
            ext.SetInt("diff", player.Role.HolyVaultInfo.Difficulty);
            ext.SetInt("lv", player.Role.HolyVaultInfo.Level);
            var  p1 = args.QueryInt("p1");
            var  p2 = args.QueryInt("p2");
            var  p3 = args.QueryInt("p3");
            // The three star values are kept in request order: p1, p2, p3.
            ext.Set("star", new List<int>(){p1, p2, p3});
            ext.SetInt("day", args.QueryInt("day"));

            // The level index is difficulty*100 + level; for example, difficulty 3 and level 5
            // give 305.
            var config =  SingleComponent<LevelHelper>.Instance.GetLevel( 290000, player.Role.HolyVaultInfo.Difficulty*100 + player.Role.HolyVaultInfo.Level );
            var idb = SingleComponent<LevelHelper>.Instance.GetLevelTeam(config);            

            var holydb = HolyVaultConfigCategory.Instance.GetConfig( player.Role.HolyVaultInfo.Difficulty, player.Role.HolyVaultInfo.Level );            
            idb.SetBoolean("IsRobot", true);
            // p3 is a 1-based index into StarBuff3, so p3 = 2 picks StarBuff3[1]; values outside
            // 1..Count attach no buff.
            if (p3 >= 1 && p3 <= holydb.StarBuff3.Count())
            {
                idb.Set("HolyVault", new DData(holydb.TargetUnit.ToString(), holydb.StarBuff3[p3 -1]));
            }

            battleDb.SetData("eteam", idb);

            return ext;
        }
    }
}
