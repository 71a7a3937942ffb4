/*
 * Gives the caster a shield buff and, when that buff ends, turns the shield into damage and
 * knockback on selected targets in front of the caster. ExecuteArray first calls DoForce, which
 * makes up to OtherValue units from the caster's fight list target the caster. It then adds the
 * buff and runs the UnlockSkill impact at once. Finally it holds one extra reference on the
 * release and hooks the buff's DisposeAction. That handler deals the damage, calls AddBuff again
 * with false, lifts the forced targeting through CancelForce and ends with AfterRelease.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class C1600601Impact: AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            // Returns false when the release is no longer usable. The dispose handler repeats this
            // check because it runs later, when the release may already be gone.
            if (battleField.UnAvailableSkill(releaseID))
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            Fix3 position = data.Query<Fix3>("Position");
            position += skillData.MagicPos;
            if (skillData.BuffData != null)
            {
                // OtherValue from config, truncated to int, is how many units DoForce may force
                // onto the caster. Zero or less forces none, and CancelForce is then skipped in
                // the end handler.
                int forceNum = skillData.Config.OtherValue.int_value;
                DoForce(battleField, skillData, forceNum);
                //添加结束时触发的技能
                SingleComponent<SkillHelper>.Instance.AddBuff(skillData, skillData.Unit, true, releaseID);

                // The buff is looked up by the config buff id. If the unit has no BuffComponent or
                // the buff is not present, no end handler is attached and the effect ends without
                // the delayed damage.
                BuffData buff = skillData.Unit.BuffComponent?.GetBuff(skillData.BuffData.Id);
                if (buff != null)
                {
                    // The shield is read once, right after the buff is added, and captured by the
                    // handler. The later damage is therefore based on the shield amount at this
                    // moment.
                    int shieldValue = skillData.Unit.UnitData.Shield.GetShield(buff.Id);
                    var skill = SkillDeployerFactory.CreateImpact("UnlockSkill");
                    skill.DoArray(skillData.BattleField, releaseID, null).Coroutine();
                    data.SetBoolean("IsEnd", true);
                    // Holds one extra reference on the release so its data is still reachable when
                    // the buff's dispose handler runs later.
                    battleField.SkillRelease.RefRetain(releaseID, 1);
                    buff.DisposeAction += () =>
                    {
                        //判断技能是否可用
                        if (battleField.UnAvailableSkill(releaseID))
                            return;
                        // DamagePercent scales the captured shield and the result is truncated to
                        // int. For example, a shield of 800 at 150 gives 1200.
                        shieldValue = (shieldValue * skillData.DamagePercent / 100).int_value;
                        Fix64 hitBackDist = skillData.HitBackDist;
                            if (shieldValue > 0)
                            {
                                var selectTargets = skillData.Deployer.GetSelectTargets(releaseID);
                                if (selectTargets != null)
                                {
                                    for (int i = 0; i < selectTargets.Length; i++)
                                    {
                                        var target = battleField.GetUnit(selectTargets[i]);
                                        if (target != null && !target.IsDie)
                                        {
                                            // Only living selected targets within Config.SummonNum
                                            // of the caster along x and on the facing side are
                                            // hit; DoForce uses Area for its range instead. For
                                            // example, a caster at 5 facing +1 and a target at 3
                                            // give disX -2, so -2 x 1 < 0 and the target is
                                            // skipped.
                                            Fix64 disX = target.Position.x - skillData.Unit.Position.x; 
                                            if (Fix64.Abs(disX) <= skillData.Config.SummonNum && disX * skillData.Forward >= 0)
                                            {
                                                if (shieldValue > 0)
                                                {
                                                    target.Damage(shieldValue, false, skillData.UnitIID, releaseID);
                                                }
                                                if (hitBackDist > 0)
                                                {
                                                    target.MoveComponent?.PlayHitBack(hitBackDist, 0, skillData.UnitIID);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //判断技能是否可用
                            if (battleField.UnAvailableSkill(releaseID))
                                return;
                            // The second AddBuff and the force cancel run only while the caster
                            // lives. AfterRelease runs in either case once the availability check
                            // has passed.
                            if (!skillData.Unit.IsDie)
                            {
                                SingleComponent<SkillHelper>.Instance.AddBuff(skillData, skillData.Unit, false);
                                if (forceNum > 0)
                                {
                                    //取消必中
                                    CancelForce(battleField, skillData);
                                }
                            }
                            skillData.AfterRelease(releaseID);
                    }; //buff结束事件
                }
            }
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// 优先为自己/其他单位
        /// </summary>
        private void DoForce(BaseBattleField battleField, SkillData skillData, int forceNum)
        {
            // Walks the caster's fight list in key order. Each living unit within Area and on the
            // facing side is forced to target the caster, stopping after forceNum units. For
            // example, forceNum 2 with three such units forces only the first two.
            if (forceNum <= 0)
                return;
            FightDistance distance = battleField.FightComponent.GetFightDistance(skillData.UnitIID);
            if (distance != null)
            {
                List<long> keys = distance.GetFightKeys();
                for (int i = 0; i < keys.Count; i++)
                {
                    FightInfo fightInfo = distance.FightInfos[keys[i]];
                    var target = battleField.GetUnit(fightInfo.UnitId);
                    if (target != null && !target.IsDie)
                    {
                        Fix64 disX = target.Position.x - skillData.Unit.Position.x;
                        if (Fix64.Abs(disX) <= skillData.Area && disX * skillData.Forward >= 0)
                        {
                            battleField.FightComponent.ForceUpdateUnitEnemy(target, skillData.UnitIID, true);
                            forceNum--;
                            if (forceNum <= 0)
                                break;
                        }
                    }
                }
                // ReleaseInfos runs after the loop, including when the loop stops early through
                // break.
                distance.ReleaseInfos();
            }
        }

        /// <summary>
        /// Clears forced targeting on each living unit in the caster's attacked list whose forced
        /// target is still the caster. Units forced onto another unit are left as they are.
        /// </summary>
        private void CancelForce(BaseBattleField battleField, SkillData skillData)
        {
            FightDistance distance = battleField.FightComponent.GetFightDistance(skillData.UnitIID);
            if (distance != null)
            {
                List<long> keys = distance.GetAllAttackedList();
                for(int i=keys.Count - 1; i >= 0; i--)
                {
                    var target = battleField.GetUnit(keys[i]);
                    if(target != null && !target.IsDie)
                    {
                        if(battleField.FightComponent.GetUnitForceTarget(target) == skillData.UnitIID)
                        {
                            battleField.FightComponent.ForceUpdateUnitEnemy(target, 0, false);
                        }
                    }
                }
            }
        }
    }
}
