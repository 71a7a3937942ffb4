/*
 * A real-PvP cup battlefield with team type 101, tactics settings closed and skill animations
 * locked. On entry it sets 180 seconds and applies the first configured game time scale.
 */
namespace ETHotfix
{
    public class ZoneCupBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.ZoneCup;
        public override ETModel.TeamType TeamType => (ETModel.TeamType) 101;
        public override bool CloseTacticsSet => true;
        public override bool LockSkillAnim => true;
        protected override bool IsCustomTimeBalance => true;

        public override bool IsRealPvp => true;

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 180;
            RefreshTimeScale(CommonConfig.GameTimeScale[0], false);
        }
    }
}
