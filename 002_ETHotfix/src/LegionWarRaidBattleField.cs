/*
 * Runs a real-PvP raid battle with tactics setup closed, exit blocked, and the pre-fight jump and
 * pre-battle result enabled. On entry it lets the base set up, then fixes BattleTime at 180.
 */
using ETModel;

namespace ETHotfix
{
    public class LegionWarRaidBattleField : PlayerBattleField
    {
        public string PointGuid;

        public override BattleType BattleType => BattleType.LegionWarRaid;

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
            BattleTime = 180;
        }
    }
}
