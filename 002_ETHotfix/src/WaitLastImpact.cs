/*
 * Waits for the skill's LastTime and then succeeds, or fails straight away if the release is no
 * longer available.
 */
using ETModel;

namespace ETHotfix
{
    public class WaitLastImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            // The array path ignores the targets and always waits exactly once.
            return await ExecuteEx(battleField, releaseID, null);
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // In the per-target path a null target returns at once without waiting. Other targets
            // are not passed on, because ExecuteEx does not use them.
            if (target == null) return true;
            return await ExecuteEx(battleField, releaseID, null);
        }

        public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);

            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // LastTime is converted with MicroSec before it is handed to the frame timer.
            await skillData.BattleField.FrameTimer.WaitAsync(skillData.LastTime.MicroSec());

            return true;
        }
    }
}
