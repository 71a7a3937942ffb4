/*
 * Delays the first invocation of a release by the skill's MagicTime and returns at once for any
 * InvokeIndex above 1; it never touches the targets it receives.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 直线伤害7-237
    /// </summary>
    public class LaserLineImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            int invokeIndex = releaseData.QueryInt("InvokeIndex");
            // InvokeIndex 0 and 1 both count as the first invocation.
            if (invokeIndex > 1) { return true; }
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            if (skillData.Config.MagicTime > 0)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(skillData.Config.MagicTime));
            }
            return true;
        }
    }
}
