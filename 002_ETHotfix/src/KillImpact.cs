/*
 * Forces the target to die, crediting the caster's UnitIID and this release. Only the release is
 * checked, so target must not be null.
 */
using ETModel;
using System;

namespace ETHotfix
{
    // 击杀
    public class KillImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            target.ForceDead(skillData.UnitIID, releaseID);

            await ETTask.CompletedTask;
            return true;
        }
    }
}
