/*
 * KuroshioJoy battles report NeedLog false, ask for a direct check and are limited to 90 seconds.
 * FillData records the same KuroshioBossID, Damage and Theme fields as Kuroshio battles.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_KuroshioJoy : BaseBattleArgs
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

        protected override int GetMaxTime() => 90;

        protected override DData FillData(DData battleDb)
        {
            DData db = new DData();
            db.SetInt("boss", player.Role.SerProfile.KuroshioBossID);
            db.SetLong("damage", args.QueryLong("Damage"));
            db.SetInt("theme", args.QueryInt("Theme"));
            return db;
        }
    }
}
