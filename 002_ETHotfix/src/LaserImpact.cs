/*
 * Holds the release for the skill's MagicTime on its first invocation only. Any InvokeIndex above
 * 1 returns at once, as does a MagicTime of zero or less.
 */
using ETModel;

namespace ETHotfix
{
    public class LaserImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            int invokeIndex = releaseData.QueryInt("InvokeIndex");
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
