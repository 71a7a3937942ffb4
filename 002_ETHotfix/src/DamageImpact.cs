/*
 * Applies one release's damage to each target and raises kill triggers. Execute computes the
 * damage from ReleaseDamage and SkillDamage according to the skill subtype, then applies it and
 * plays knockback. It adds the returned amount to CauseSkillDamage and marks KillTarget when the
 * target died. ExecuteArray runs the base per-target pass and, if KillTarget was set on the
 * release, fires KillAny once for the whole batch.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 伤害，回复量计算
    /// </summary>
    public class DamageImpact: AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            // KillAny needs the base pass to succeed, a non-empty target list, a still-available
            // release and KillTarget set on the shared release data.
            var result = await base.ExecuteArray(battleField, releaseID, targets);
            if (result && targets != null &&  targets.Length > 0)
            {
                if (battleField.UnAvailableSkill(releaseID))
                {
                    return false;
                }

                var release = battleField.SkillRelease.Get(releaseID);
                bool killTarget = release.QueryBoolean(DDataKeys.KillTarget);
                if (killTarget)
                {
                    var skillData = release.Query<SkillData>(DDataKeys.SkillData);
                    //击杀任意目标
                    skillData.SkillComponent.OnTriggerSkill(RefTriggerType.KillAny, releaseID);
                }
            }

            return result;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            var fixedReleaseDamage = release.QueryFix64(DDataKeys.ReleaseDamage); //释放单位表格中8
            var hitPos = release.Query<Fix3>(DDataKeys.Position);
            var skillSubType = skillData.Config.SkillSubType;

            SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, target);

            // When ReleaseDamage is zero or below, only BeforeUnitAttacked runs and no damage is
            // dealt.
            if (fixedReleaseDamage > 0)
            {
                var fixedSkillDamage = release.QueryFix64(DDataKeys.SkillDamage);
                // The product of ReleaseDamage and SkillDamage is treated as a percentage in every
                // branch below.
                var damage =  fixedReleaseDamage * fixedSkillDamage;
                var isCrit = SingleComponent<SkillHelper>.Instance.GetIsCrit(skillData, target, releaseID);
                int realDamage = 0;

                var hitBackDist = skillData.HitBackDist;
                var hitPosHitBackDist = skillData.Config.SkillType == SkillType.Shoot? skillData.Config.RangeHitBack : Fix64.zero;

                if (skillSubType == SkillSubType.Damage_HpPercent)
                {
                    //攻击对方最大生命的固定百分比（定义伤害数值表：8*9）否则ERROR
                    var percent = damage / 100;
                    // For example, ReleaseDamage 10 and SkillDamage 1 give percent 0.1, so a
                    // target with 5000 MaxHp takes 500. If InAbnormalDouble is set and the target
                    // has abnormal states, that becomes 1000. This value bypasses GetDamage and
                    // crit scaling.
                    if (skillData.Other.QueryBoolean(ConfigConstant.InAbnormalDouble) && target.UnitData.InAbnormalCount > 0)
                    {
                        percent *= 2;
                    }

                    int hp = (target.MaxHp * percent).int_value;//百分比对应的生命值
                    realDamage = hp;
                }
                else if (skillSubType == SkillSubType.Damage_SelfHpPercent)
                {
                    //攻击自己的最大生命的固定百分比（定义伤害数值表：8*9）否则ERROR
                    var percent = damage / 100;
                    if (skillData.Other.QueryBoolean(ConfigConstant.InAbnormalDouble) && target.UnitData.InAbnormalCount > 0)
                    {
                        percent *= 2;
                    }

                    // Same rule but scaled by the caster's MaxHp; the doubling still checks the
                    // target's abnormal count.
                    int hp = (skillData.Unit.MaxHp * percent).int_value;
                    realDamage = hp;
                }
                else
                {
                    //攻击伤害（定义伤害数值表：8*7*9）
                    damage =  damage / 100 * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID);

                    // Other subtypes are scaled by GetExtDamage, and the caster's GetDamage turns
                    // the result into the integer dealt, taking isCrit into account.
                    realDamage = skillData.Unit.GetDamage(target.Id, damage, isCrit, releaseID);
                }


                // The value returned by Damage is what feeds CauseSkillDamage and the kill check.
                var dieAddHp = target.Damage(realDamage, isCrit, skillData.Unit.Id, releaseID);

                // The skill's own HitBackDist takes precedence over a shoot skill's RangeHitBack;
                // only the latter pushes away from the hit Position.
                if (hitBackDist > 0)
                {
                    //伤害击飞
                    target.MoveComponent?.PlayHitBack(hitBackDist, 0, skillData.UnitIID);
                }
                else if (hitPosHitBackDist > 0)
                {
                    target.MoveComponent?.PlayHitBack(hitPosHitBackDist, hitPos, skillData.UnitIID);
                }

                // If the release is gone after the damage and knockback, CauseSkillDamage and the
                // kill flags are left untouched.
                if (battleField.UnAvailableSkill(releaseID))
                {
                    return false;
                }

                release.AddInt(DDataKeys.CauseSkillDamage, dieAddHp);

                // A kill needs both a positive damage result and the target now dead. The
                // KillTarget flag set here is what ExecuteArray reads.
                if (dieAddHp > 0 && target.IsDie)
                {
                    release.SetBoolean(DDataKeys.KillTarget, true);
                    skillData.SkillComponent.OnTriggerSkill(RefTriggerType.Kill, releaseID,  target);
                }
            }

            await ETTask.CompletedTask;

            return true;
        }


    }
}
