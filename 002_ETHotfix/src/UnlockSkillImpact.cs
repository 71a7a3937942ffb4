/*
 * Ends the caster's "in skill" state when the main release is marked as in skill, and clears its
 * attack timing.
 */
using ETModel;

namespace ETHotfix
{
    public class UnlockSkillImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            long mainID = releaseData.QueryLong("MainIID", 0);
            // The flag is read from the main release (MainIID). A missing release counts as not in
            // skill.
            bool inSkill = battleField.SkillRelease.Get(mainID)?.QueryBoolean("InSkill") ?? false;
            if (inSkill)
            {
                skillData.SkillComponent?.SetInSkill(false);
                skillData.ClearAtkTime(releaseID);

                // The flag is cleared on this release's data, not on the main release it was read
                // from.
                releaseData.SetBoolean("InSkill", false);
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
