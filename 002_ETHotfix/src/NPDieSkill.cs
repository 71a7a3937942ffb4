/*
 * Registers a death hook on a living target so that, when the target dies, the unit that cast the
 * current skill releases the configured skill at the target's position. The caster is looked up
 * again by id when the hook fires, and nothing happens if it is gone or has no skill component.
 */
using System;
using NPBehave;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 目标死亡释放技能
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/目标死亡释放技能")]
    public class NPDieSkill : NPImpactData
    {
        /// <summary>
        /// 技能
        /// </summary>
        [CustomLabel("技能ID")]
        public int Skill;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // Missing or already dead targets are skipped before the availability check.
            if (target == null || target.IsDie)
            {
                return true;
            }
            // 是否可用
            if (UnAvailable)
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            long unitId = skillData.UnitIID;

            if (Skill <= 0)
            {
                return true;
            }
            // A handler is added on each successful Execute, so repeated hits on one target add
            // one release per hit.
            target.OnDead += delegate
            {
                SubUnit unit = battleField.GetUnit(unitId, true);
                if (unit == null || unit.SkillComponent == null)
                {
                    return;
                }
                // 这里使用Target，万一是Start，就连放3个技能了。
                unit.SkillComponent.GetSkillData(Skill)?.ReleaseSkill(target.Position, false, true);
            };
            await ETTask.CompletedTask;
            return true;
        }
    }
}
