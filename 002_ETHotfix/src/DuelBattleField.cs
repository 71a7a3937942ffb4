/*
 * A three-team real-time PvP duel with tactics locked. After the base entry steps it applies camp
 * power suppression and sets a 180-second limit.
 */
using ETModel;

namespace ETHotfix
{
    public class DuelBattleField : PlayerBattleField
    {
        public override BattleType       BattleType     => BattleType.Duel;
        public override ETModel.TeamType       TeamType       => ETModel.TeamType.Pvp3;
        public override bool             CloseTacticsSet   => true;
        public override bool             IsRealPvp   => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            CampPowerSuppress();
            BattleTime = 180;
        }
    }
}
