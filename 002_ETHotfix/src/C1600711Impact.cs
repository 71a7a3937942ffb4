/*
 * Raises the shield value held in another release's buff. It follows TargetReleaseID to that
 * release's SkillData and computes a share of this caster's max HP. When OtherValue is positive,
 * it adds a share of the team's battle-bottom unit's max HP and writes the total into that buff's
 * Value.
 */
using ETModel;

namespace ETHotfix
{
    public class C1600711Impact: AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
                return false;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            long id = releaseData.QueryLong("TargetReleaseID");
            if (battleField.UnAvailableSkill(id))
                return false;
            DData data = battleField.SkillRelease.Get(id);
            SkillData curSkillData = data.Query<SkillData>("SkillData");
            if (curSkillData.BuffData == null)
                return true;
            // BuffData.Value is read as a percent of this caster's max HP. For example, 30 with a
            // max HP of 2000 gives 600.
            Fix64 maxCan = curSkillData.BuffData.Value / Fix64.hundred * skillData.Unit.MaxHp;

            if (skillData.OtherValue > 0)
            {
                TeamData teamData = skillData.Unit.TeamData;
                var firstBuid = teamData.GetBattleBottom();
                if (firstBuid != null)
                {
                    // Adds OtherValue percent of the bottom unit's max HP. For example, a bottom
                    // unit with 5000 max HP at 10 adds 500.
                    var maxHp = firstBuid.MaxHp / Fix64.hundred * skillData.OtherValue;
                    maxCan += maxHp;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(skillData.Unit.UnitId)}]额外增加装甲血量护盾: {maxHp} = {firstBuid.MaxHp} * {(skillData.OtherValue/ Fix64.hundred).Format(4)}", skillData.Unit.IsEnemy);
                    }
                }
                // The buff's percent value is replaced by an absolute amount. This write happens
                // only inside this OtherValue branch.
                curSkillData.BuffData.Value = maxCan;
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
