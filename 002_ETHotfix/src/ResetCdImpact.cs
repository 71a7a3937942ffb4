/*
 * Skill effect that changes the target's main-skill cooldown by a percentage (OtherValue) of that
 * skill's cooldown. The hero-back subtype moves the cooldown backwards, only for heroes. It can be
 * capped per main release through an "Upper" counter kept on that release's data.
 */
using ETModel;

namespace ETHotfix
{
    public class ResetCdImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // Stops with failure if the release is no longer available.
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            // A null or dead target is skipped but still counts as success.
            if (target == null || target.IsDie)
            {
                return true;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            UnitSkillComponent skillComponent = target.SkillComponent;
            if (skillComponent != null && skillComponent.ExistMain)
            {
                Fix64 time;
                if (skillData.Config.SkillSubType == SkillSubType.ResetCd_HeroBack)
                {
                    if (!target.RefData.IsHero)
                    {
                        return true;
                    }

                    Fix64 otherUpper = skillData.GetOtherValue("Upper", false);
                    int upper = otherUpper.int_value;
                    int curUpper = 0;
                    // The cap applies only when the "Upper" other-value is positive. The number of
                    // applications so far is stored on the main release (MainIID), so it is shared
                    // by every sub-release of that cast.
                    if (upper > 0)
                    {
                        long mainID = releaseData.QueryLong("MainIID", 0);
                        if (battleField.UnAvailableSkill(mainID)) return true;

                        DData mainData = battleField.SkillRelease.Get(mainID);
                        curUpper = mainData.QueryInt("Upper", 0);
                        // Example with upper 2: the first two applications raise the counter to 1
                        // and then 2. After that each one returns early and changes nothing.
                        if (curUpper >= upper)
                        {
                            return true;
                        }

                        mainData.SetInt("Upper", ++curUpper);
                    }

                    Fix64 cdtime = skillComponent.MainSkill.CoolTime;
                    // Example: a cooldown of 10 with OtherValue 30 gives time 3.
                    time = (cdtime * skillData.OtherValue) / Fix64.hundred;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        target.BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}] 英雄CD倒退{time}|{cdtime}秒: {skillData.OtherValue.Format()}%  [上限：{curUpper}|{upper}]",
                            target.IsEnemy, false, false);
                    }

                    // The elapsed time is clamped to the cooldown before the amount is subtracted.
                    // Example: cooldown 10, elapsed 8, time 3 gives ResetTime(5).
                    time = Fix64.Min(cdtime, skillComponent.MainSkill.PassTime) - time;
                }
                else
                {
                    // For other subtypes, the percentage of the cooldown is passed straight to
                    // ResetTime.
                    time = (skillComponent.MainSkill.CoolTime * skillData.OtherValue) / Fix64.hundred;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        target.BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]重置CD: {skillData.OtherValue.Format()}%",
                            target.IsEnemy, false, false);
                    }
                }

                skillComponent.MainSkill.ResetTime(time);
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
