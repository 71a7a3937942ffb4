/*
 * Finishes a release once, on its last attack. When the wave and attack index reach the final
 * position, it retains the release, fires LastAfter, calls AfterRelease and sets IsEnd. Execute
 * forwards to the array path with no targets.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 结束
    /// </summary>
    public class EndImpact: AImpactEffect
    {
        public override bool OnlyArray => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);

            // IsEnd stops the finish from running twice when more than one hit reaches the last
            // position.
            var isEnd = release.QueryBoolean(DDataKeys.IsEnd);
            if (isEnd)
            {
                return true;
            }

            var skillData = release.Query<SkillData>(DDataKeys.SkillData);
            var wave = release.QueryInt(DDataKeys.Wave);
            var maxWave = release.QueryInt(DDataKeys.MaxWave);
            var atkIndex = release.QueryInt(DDataKeys.AtkIndex);
            var maxAtkIndex = release.QueryInt(DDataKeys.MaxAtkIndex);

            var last = false;
            // FirstEnd makes the first hit count as the last. For example, with 3 waves of 2
            // attacks, FirstEnd ends at wave 1 attack 1; otherwise the release ends at wave 3
            // attack 2.
            var firstEnd = skillData.Other.QueryBoolean(ConfigConstant.FirstEnd);
            if (firstEnd)
            {
                last = (wave == 1 && atkIndex == 1);
            }
            else
            {
                last = (wave == maxWave && atkIndex == maxAtkIndex);
            }

            if (last)
            {
                // The release is retained before the LastAfter trigger and AfterRelease run.
                battleField.SkillRelease.RefRetain(releaseID);

                skillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.LastAfter, releaseID);
                skillData.AfterRelease(releaseID);
                release.SetBoolean(DDataKeys.IsEnd, true);
            }

            await ETTask.CompletedTask;

            return true;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID,  SubUnit target)
        {
            await ExecuteArray(battleField, releaseID, null);
            return true;
        }
    }
}
