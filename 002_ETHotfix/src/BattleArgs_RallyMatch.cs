/*
 * Prepares RallyMatch battles with logging off, direct checking and 180 seconds. The enemy team is
 * the player's stored enemy for the current battleType, and no, rank, round and weaken are copied
 * from the request.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.RallyMatch)]
    public class BattleArgs_RallyMatch : BaseBattleArgs
    {
        public override bool NeedLog { get => false; }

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
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            var ext = new DData();
            // Each of these values falls back to 0 when the request omits it.
            ext.SetInt("no", args.QueryInt("no", 0));
            ext.SetInt("rank", args.QueryInt("rank", 0));
            ext.SetInt("round", args.QueryInt("round", 0));
            ext.SetInt("weaken", args.QueryInt("weaken", 0));

            return ext;
        }
    }
}
