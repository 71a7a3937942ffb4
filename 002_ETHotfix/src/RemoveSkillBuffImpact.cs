/*
 * Looks up one of the caster's own skills by the id in Config.OtherValue and calls AddBuff with
 * false for that skill on the target, which the log reports as removing that skill's buffs.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 移除buff技能的影响
    /// </summary>
    public class RemoveSkillBuffImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            if (target == null || target.IsDie) { return true; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            var sourceUnit = skillData.Unit;
            // A missing or dead caster, or one with no skill component, ends in success with no
            // change.
            if (sourceUnit == null || sourceUnit.IsDie || sourceUnit.SkillComponent == null) { return true; }
            var sourceSkillData = sourceUnit.SkillComponent.GetSkillData(skillData.Config.OtherValue.int_value);
            // An unknown skill id is skipped without logging.
            if (sourceSkillData != null)
            {
                SingleComponent<SkillHelper>.Instance.AddBuff(sourceSkillData, target, false);
                if (GlobalConstant.PrintBattleLog)
                {
                    target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(sourceUnit.UnitData.UnitId)} " +
                        $"技能[{sourceSkillData.SkillID}]相关Buff已移除", sourceUnit.IsEnemy);
                }
            }
            await ETTask.CompletedTask;
            return true;
        }


    }
}
