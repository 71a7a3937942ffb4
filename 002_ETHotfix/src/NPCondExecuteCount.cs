/*
 * Condition that counts how often it has been evaluated for a skill release. The counter is kept
 * on the skill's release data, so it persists between calls.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [NodeMenuLabel("执行次数")]
    [System.Serializable]
    public class NPCondExecuteCount : NPBaseCondition
    {
        [CustomLabel("次数")]
        public int Value;

        [CustomLabel("是否设置计数")]
        public bool isSetCount;

        [CustomLabel("成功后重置计数")]
        public bool ResetOnSuccess;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null or dead target passes, so it never blocks the tree.
            if (target == null || target.IsDie)
            {
                return true;
            }

            if (this.UnAvailable)
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            DData releaseDdata = skillData.GetReleaseData(false);

            // The counter lives under "ActionDataExcuteCount" in the data returned by
            // GetReleaseData, which every evaluation for this skill shares.
            int excuteCount = releaseDdata.QueryInt("ActionDataExcuteCount");
            bool result = CheckIntValue(excuteCount, Value);
            // Example with Value 3 and "Equal", isSetCount and ResetOnSuccess both on: a count of
            // 2 fails and is raised to 3. The next call passes and resets the count to 0.
            if (result)
            {
                if (ResetOnSuccess)
                {
                    releaseDdata.SetInt("ActionDataExcuteCount", 0);
                }
            }
            else if (isSetCount)
            {
                releaseDdata.SetInt("ActionDataExcuteCount", excuteCount + 1);
            }

            return result;
        }
    }
}
