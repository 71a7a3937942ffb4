/*
 * Triggers the unit's main skill deployer on the target, limited by a counter kept on the main
 * release and by an optional random roll.
 */
using ETModel;

namespace ETHotfix
{
    // 释放主技能
    public class MainSkillImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData mainReleaseData = null;
            int mainSkillCount = 0;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            long id = releaseData.QueryLong("MainIID");
            if (skillData.SkillComponent == null || !skillData.SkillComponent.ExistActive) { return false; }
            if (skillData.Config.SkillCount > 0)
            {
                // When SkillCount is set, the main release (MainIID) must still be usable and
                // MainSkillCount must be below SkillCount. For example, SkillCount 2 allows two
                // triggers.
                if (battleField.UnAvailableSkill(id)) { return false; }
                mainReleaseData = battleField.SkillRelease.Get(id);
                mainSkillCount = mainReleaseData.QueryInt("MainSkillCount");
                if (mainSkillCount >= skillData.Config.SkillCount) { return false; }
            }

            if (skillData.OtherValue > Fix64.zero) //概率100
            {
                // Draws Next(100, 10000) and fails when the draw is at least OtherValue, so a
                // larger OtherValue passes more often.
                if (skillData.Unit.Random.Next(Fix64.hundred, 10000) >= skillData.OtherValue) { return false; }
            }

            // The counter is raised only after every check passes, before the main skill runs.
            if (mainReleaseData != null) { mainReleaseData.SetInt("MainSkillCount", mainSkillCount + 1); }
            if (GlobalConstant.PrintBattleLog)
            {
                target.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]释放主技能: {mainSkillCount + 1}次", target.IsEnemy);
            }
            bool ok = await skillData.SkillComponent.MainSkill.Deployer.ImpactTarget(id, target);
            if (!ok){ return false; }

            return true;
        }
    }
}
