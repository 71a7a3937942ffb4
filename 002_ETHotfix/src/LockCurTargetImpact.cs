/*
 * Gives the caster the LockTargetOnce ability when the target is alive. A null or dead target
 * succeeds without changing anything, and an unusable release returns false.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 锁定当前目标 </summary>
    public class LockCurTargetImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie) { return true; }
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            skillData.Unit.UnitData.Ability.AddAbility(AbilityTag.LockTargetOnce);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
