/*
 * Sacrifices the target to heal the caster. Any AttackedSelfAttackedBuff ability buff the target
 * has is put on it first. The target is then force-killed, and the caster is cured by
 * DamagePercent of its own max HP.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 蜘蛛献祭
    /// </summary>
    public class C3101802Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            if (target == null || target.IsDie)//判断目标是否存在
                return true;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            int atkBuffId = target.UnitData.Ability.GetAbilityValue(AbilityTag.AttackedSelfAttackedBuff).int_value;
            if(atkBuffId > 0)
                SingleComponent<BuffHelper>.Instance.AddBuff(atkBuffId, target);
            // The kill is passed killer id 0 and a fixed release id, not this caster and release.
            target.ForceDead(0, 9999999);
            //增加治疗
            int cureHp = (skillData.Unit.MaxHp / Fix64.hundred * skillData.DamagePercent).int_value;
            int realCure = skillData.Unit.LifeComponent.DoCure(cureHp, skillData.Unit, "None", false, skillData.GetSkillKind(), releaseID);
            if (GlobalConstant.PrintBattleLog)
            {
                skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetName(target.UnitId)}]蜘蛛献祭:  治愈{cureHp} 实际治愈{realCure}", skillData.Unit.IsEnemy);
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
