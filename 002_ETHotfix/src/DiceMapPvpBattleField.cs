/*
 * A player-team battle on the dice map with tactics locked, no exit and a 180-second limit;
 * OnConfig ignores its arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class DiceMapPvpBattleField : PlayerBattleField
    {
        public override BattleType  BattleType          => BattleType.DiceMapPvp;
        public override ETModel.TeamType  TeamType            => ETModel.TeamType.PVE1;
        public override bool        CloseTacticsSet     => true;
        public override bool        CantExit            => true;
        public override bool        BeforeBattleResult  => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnConfig(object args)
        {

        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();

            BattleTime = 180;
            // The battle speed is taken from the third entry of the game time scale table, after
            // the base entry steps.
            RefreshTimeScale(CommonConfig.GameTimeScale[2]);

        }
    }
}
