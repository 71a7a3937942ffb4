/*
 * Pushes a living target back by the skill's HitBackDist, passing 0 in place of a release
 * position, and credits the caster's UnitIID. It returns false only when the release can no longer
 * be used.
 */
using ETModel;

namespace ETHotfix
{
    // 动作偏移
    public class HitBackImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            if (target == null || target.IsDie) { return true; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            target.MoveComponent?.PlayHitBack(skillData.Config.HitBackDist, 0, skillData.UnitIID);

            await ETTask.CompletedTask;
            return true;
        }
    }
}
