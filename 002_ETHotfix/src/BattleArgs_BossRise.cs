/*
 * Configures BossRise battles with logging off, a 90-second cap, direct checking, and extra data
 * built only from request arguments; the battle record is left unchanged.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.BossRise)]
    public class BattleArgs_BossRise : BaseBattleArgs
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
            return 90;
        }

        protected override DData FillData(DData battleDb)
        {           
            // Every field passes an explicit 0 fallback; damage is read as a long from the request
            // key "Damage" and stored under "damage".
            return new DData()
                .SetInt("level" , args.QueryInt("level", 0))
                .SetInt("boss" , args.QueryInt("boss", 0))
                .SetInt("burdensBit" , args.QueryInt("burdensBit", 0))
                .SetLong("damage" , args.QueryLong("Damage", 0));            
        }
    }
}
