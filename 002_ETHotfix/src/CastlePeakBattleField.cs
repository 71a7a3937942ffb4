/*
 * Sets up a real-time PvP battle for castle peak: three-team PvP, tactics locked, no exit,
 * pre-jump and before-result flags on, and a 180-second limit.
 */
using ETModel;

namespace ETHotfix
{
    public class CastlePeakBattleField : PlayerBattleField
    {
        public override BattleType  BattleType    => BattleType.CastlePeak;
        public override ETModel.TeamType  TeamType      => ETModel.TeamType.Pvp3;
        public override bool        CloseTacticsSet     => true;
        public override bool        ExitJump            => true;
        public override bool        BeforeBattleResult  => true;
        public override bool        PreJumpBeforeFight  => true;
        public override bool        CantExit            => true;
        public override bool        IsRealPvp           => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();

            // Assigned after the base call, so 180 seconds is the value left in place.
            BattleTime = 180;
        }
    }
}
