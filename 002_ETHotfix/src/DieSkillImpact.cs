/*
 * Registers a handler on the target's OnDead that has the caster release the skill named by
 * UnitDieSkill at the dead target's position.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 死亡释放技能
    /// </summary>
    public class DieSkillImpact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            if (target == null || target.IsDie)
            {
                return true;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            // Only the caster's ID is captured; at death the caster is looked up again, and
            // nothing happens if it or its SkillComponent is gone. A UnitDieSkill of zero or less
            // registers nothing, and each execution adds one more handler.
            var unitId = skillData.UnitIID;
            var dieSkillId = skillData.Other.QueryInt(ConfigConstant.UnitDieSkill);
            if (dieSkillId <= 0)
            {
                return true;
            }

            target.OnDead += () =>
            {
                var unit = battleField.GetUnit(unitId);
                if (unit == null ||  unit.SkillComponent == null)
                {
                    return;
                }
                unit.SkillComponent.GetSkillData(dieSkillId)?.ReleaseSkill(target.Position);
            };

            await ETTask.CompletedTask;

            return true;
        }
    }
}
