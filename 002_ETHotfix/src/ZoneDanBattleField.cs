/*
 * A real-PvP ranked battlefield with team type 101 that closes tactics settings, blocks exiting
 * and jumps ahead before the fight. On entry it sets 180 seconds.
 */
using ETModel;

namespace ETHotfix
{
    public class ZoneDanBattleField : PlayerBattleField
    {
        public int BattleRankId;
        public override BattleType BattleType => BattleType.ZoneDan;
        public override TeamType TeamType => (TeamType) 101;
        public override bool CloseTacticsSet => true;

        public override bool ExitJump => true;

        public override bool BeforeBattleResult => true;

        public override bool PreJumpBeforeFight => true;

        public override bool CantExit => true;

        public override bool IsRealPvp => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            // This is assigned after the base call, so it takes precedence over any value the base
            // sets.
            BattleTime = 180;
        }
    }
}
