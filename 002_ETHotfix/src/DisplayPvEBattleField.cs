/*
 * A PvE display battle where the player team is not filled automatically and tactics are locked;
 * everything else comes from NormalBattleField.
 */
using ETModel;

namespace ETHotfix
{
    public class DisplayPvEBattleField : NormalBattleField
    {
        public override BattleType BattleType => BattleType.PvEDisplay;
        public override bool AutoPlayerTeam => false;
        public override bool CloseTacticsSet => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
        }
    }
}
