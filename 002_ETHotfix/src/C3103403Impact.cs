/*
 * Holds the release for a fixed FrameTimer wait of 1000 and reports success. Both entry points
 * call ExecuteEx with a null target, so the targets are never used.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 黑龙-动作3
    /// </summary>
    public class C3103403Impact: AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            var result = await ExecuteEx(battleField, releaseID, null);
            return result;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null target returns true at once, without the wait; any other target waits once,
            // just like the array path.
            if (target == null)
            {
                return true;
            }

            var result = await ExecuteEx(battleField, releaseID, null);
            return result;
        }

        public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // Returns false without waiting when the release is no longer available.
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            await skillData.BattleField.FrameTimer.WaitAsync(1000);

            return true;
        }
    }
}
