/*
 * Makes the target flee from the release Position for the skill's LastTime through PlayEscape,
 * crediting the caster; a target without a MoveComponent is skipped with success.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位被恐惧（逃跑）
    /// </summary>
    public class DreadImpact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.MoveComponent == null)
            {
                return true;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);
            var sourcePos = release.Query<Fix3>(DDataKeys.Position);

            target.MoveComponent?.PlayEscape(skillData.LastTime, sourcePos, skillData.Unit.Id);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
