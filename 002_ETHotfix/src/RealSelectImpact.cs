/*
 * Re-selects the release's targets and stores them as SkillTargets, optionally moving the release
 * Position to the caster first. Per-target calls do nothing.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 选取系 </summary>
    public class RealSelectImpact : AImpactEffect
    {
        public override bool ResetTargets => true; //重置目标

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            bool isSelfPos = skillData.Other.QueryBoolean("IsSelfPos");
            if (isSelfPos)//自身位置
            {
                releaseData.Set("Position", skillData.Unit.Position);
            }

            LongArray selectTargets = skillData.Deployer.GetSelectTargets(releaseID);
            //清理之前的释放数据
            LongArray lastTargets = releaseData.Query<LongArray>("SkillTargets");
            // The previous array is disposed before it is replaced, so only the new selection
            // stays live; any code still holding the old array must not use it afterwards.
            lastTargets?.Dispose(); //释放前1次引用
            releaseData.Set("SkillTargets", selectTargets);
            await ETTask.CompletedTask;
            return true;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }
    }
}
