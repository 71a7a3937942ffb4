/*
 * Removes all remaining shield from each target and records the removed amount through DamageCount
 * on the caster's behalf; the array path goes through ExecuteArrayWithCastle.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 破除护盾
    /// </summary>
    public class DestroyShieldImpact: AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            var result = await ExecuteArrayWithCastle(battleField, releaseID, targets);

            return result;
        }


        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID,  SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            // Only a positive TotalRemainShield is cleared and counted. The total is read before
            // ClearShields, so the counted amount is what was removed.
            var shield = target.UnitData.Shield.TotalRemainShield;
            if (shield > 0)
            {
                target.UnitData.Shield.ClearShields(target);
                target.DamageCount(skillData.Unit, shield, 0, skillData.GetSkillKind(), null, -1);
            }
            await ETTask.CompletedTask;
            return true;
        }

    }
}
