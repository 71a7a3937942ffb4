/*
 * Advances the target's main skill cooldown by ReleaseDamage percent of its CoolTime, plus the
 * caster's SuperAdvanceCD buff value.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 减CD时间
    /// </summary>
    public class ReduceCdImpact : AImpactEffect
    {

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            // A null or dead target succeeds with no effect, after the release check.
            if (target == null || target.IsDie) { return true; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix64 ratio = releaseData.QueryFix64("ReleaseDamage");
            UnitSkillComponent skillComponent = target.SkillComponent;
            // Targets without a skill component or main skill are skipped but still succeed.
            if (skillComponent != null && skillComponent.ExistMain)
            {
                // For example, CoolTime 20 and ratio 25 give 5; with SuperAdvanceCD 1, PassTime is
                // reset to PassTime + 6.
                Fix64 redAction = skillComponent.MainSkill.CoolTime * ratio / 100;
                Fix64 addCD = skillData.Unit.UnitData.GetBuffValue(BuffEffectType.SuperAdvanceCD);
                if(addCD > 0) { redAction += addCD; } //加CD
                skillComponent.MainSkill.ResetTime(skillComponent.MainSkill.PassTime + redAction);
                if (GlobalConstant.PrintBattleLog)
                {
                    target.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]减少CD: {redAction.Format(4)}", target.IsEnemy);
                }
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
