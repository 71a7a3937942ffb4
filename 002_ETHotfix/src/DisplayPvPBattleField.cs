/*
 * A real-time PvP display battle where the player team is not filled automatically, tactics stay
 * open and the time limit is 180 seconds.
 */
using ETModel;

namespace ETHotfix
{
    public class DisplayPvPBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.PvPDisplay;
        public override bool AutoPlayerTeam => false;
        public override bool CloseTacticsSet => false;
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
