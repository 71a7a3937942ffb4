/*
 * Legion boss fights ask for a direct check and are limited to 90 seconds. FillData looks up the
 * player's legion and records its boss difficulty, donate buff, remaining HP and the damage the
 * client reports.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_LegionBoss : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime() => 90;

        protected override DData FillData(DData battleDb)
        {
            // 设置boss当前剩余血量

            var legion = LegionSystem.GetZoneLegion(SingleComponent<LegionComponent>.Instance, player.Legion.Guid);
            var bossBase = LegionBossConfigCategory.Instance.GetConfig(legion.Boss.Difficulty);

            DData db = new DData();
            db.SetInt("difficulty", legion.Boss.Difficulty);
            db.SetInt("donatebuff", legion.Boss.DonateBuff);
            // The config's Hp minus the legion's BossHp is stored as bosshp, so BossHp acts as
            // damage already dealt: an Hp of 1000 with a BossHp of 300 records 700.
            db.SetLong("bosshp", bossBase.Hp - legion.Boss.BossHp);
            db.SetLong("damage", args.QueryLong("Damage"));

            return db;
        }
    }
}
