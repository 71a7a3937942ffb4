/*
 * Pushes a living target back by the skill's HitBackDist, measured from the release's stored
 * Position and credited to the caster's UnitIID. It returns false only when the release can no
 * longer be used.
 */
using ETModel;

namespace ETHotfix
{
    // 范围动作偏移
    public class HitBackAroundImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            if (target == null || target.IsDie) { return true; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            target.MoveComponent?.PlayHitBack(skillData.Config.HitBackDist,
               releaseData.Query<Fix3>("Position"), skillData.UnitIID);

            await ETTask.CompletedTask;
            return true;
        }
    }
}
