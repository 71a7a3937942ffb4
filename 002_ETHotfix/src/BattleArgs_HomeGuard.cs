/*
 * Configures the HomeGuard main and endless kinds: a 500-second limit, the player's stored enemy
 * team, and extra data holding a fixed chapter id plus the requested level, endless flag and enemy
 * level.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.Hg_Main)]
    [BattleKind(BattleKind.Hg_Endless)]
    public class BattleArgs_HomeGuard : BaseBattleArgs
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

            //在守卫贵族无尽关卡时,策划设置在比较稳定的时候,直接通过了
            var endlessLevel = player.HomeGuardInfo.EndlessLevel;
            // A win is checked directly only when the player's endless level is a nonzero multiple
            // of 3; for example, 6 is checked, but 0 and 7 are not.
            if (endlessLevel == 0 || endlessLevel % 3 != 0)
            {
                return BattleCheckKind.None;
            }

            return BattleCheckKind.Direct;
        }


        protected override int GetMaxTime()
        {
            return 500;
        }

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));

            var ext = new DData();
            // cpt is a fixed value here and is not read from the request.
            ext.SetInt("cpt", 115000);
            ext.SetInt("lv", args.QueryInt("lv"));
            ext.SetBoolean("isEndless", args.QueryBoolean("isEndless"));
            ext.SetInt("enemyLevel", args.QueryInt("enemyLevel"));

            return ext;
        }
    }
}
