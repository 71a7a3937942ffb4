/*
 * Configures a real-PvP ladder battle with tactics setup closed and exit blocked. On entry it lets
 * the base set up, then applies camp power suppression and fixes BattleTime at 180.
 */
namespace ETHotfix
{
    public class LadderBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.Ladder;

        public override TeamType TeamType => TeamType.Ladder;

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
            // Runs after the base entry logic and before the timer is set.
            CampPowerSuppress();
            BattleTime = 180;
        }
    }
}
