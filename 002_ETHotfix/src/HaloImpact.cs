/*
 * Runs a lasting area effect centred on the target. It registers an update action that, for each
 * unit it is called with, turns the skill's buff on when the unit enters and off when it leaves,
 * and deals periodic damage through a Damage impact. Per-unit state is kept in two pooled
 * dictionaries, a time counter and a buff flag, which go back to the pool through the release's
 * release action. The release stays retained until the centre unit dies; at that point area buffs
 * are removed, the update action is unregistered and the release reference is released.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能光环
    /// </summary>
    public class HaloImpact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)
            {
                return true;
            }

            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            try
            {
                //单位可能反复进入或离开光环

                var releaseData = battleField.SkillRelease.Get(releaseID);
                var skillData = releaseData.Query<SkillData>(DDataKeys.SkillData);

                var skillDamage = releaseData.QueryFix64(DDataKeys.SkillDamage);
                var fixedReleaseDamage = releaseData.QueryFix64(DDataKeys.ReleaseDamage); //释放单位表格中8


                var battleType = skillData.BattleType;
                var checkDamage = skillData.CheckDamagePercent;

                // Damage is only dealt when SkillDamage or CheckDamagePercent is positive, while
                // the buff logic runs either way.
                var existDamage = skillDamage > 0 || checkDamage > 0;//伤害之类的

                Fix64 checkTime = skillData.Config.CheckTime;
                // A CheckTime of zero becomes one, which also keeps the TimeDamage bonus from
                // dividing by zero.
                if (checkTime == Fix64.zero)
                {
                    checkTime = Fix64.one;
                }

                // unitDamages keeps a time counter per unit ID; buffStats holds 1 while a unit's
                // buff is on and 0 once it has been removed.
                var unitDamages = Pools.GetDict<long, Fix64>();
                var buffStats = Pools.GetDict<long, int>();

                var startTime = (Fix64) skillData.BattleField.FrameTimer.FixedTime;

                if (GlobalConstant.PrintBattleLog)
                {
                    var area = skillData.Area;
                    // For scopes below One the area is halved, and only for the log line.
                    if (skillData.Config.SkillScope < SkillScope.One)
                    {
                        area /= 2; //直径->边长
                    }

                    var targetDesc = skillData.CheckDamagePercent > 0?
                    $" (持续伤害比例|{(checkDamage * skillDamage).Format()}%)": string.Empty;

                    skillData.BattleField.BattleInfo.AddLog($"光环技能[{skillData.SkillID}]：" +
                    $"(半径范围|{area.Format()}) " +
                    $"(伤害比例|{(fixedReleaseDamage * skillDamage).Format()}%)" +
                    $"{targetDesc}", skillData.Unit.IsEnemy
                    );
                }

                var actionId = battleField.IDGenerater.Get();
                // The action is called with one unit at a time; actionId is kept so the death
                // handler can unregister it.
                battleField.MsgManager.Publish<long, Action<SubUnit>>(MsgKeys.AddBattleUpdateAction, actionId, (unit) =>
                {
                    // A unit disabled for this skill loses an active buff and is otherwise
                    // skipped, and its timer does not advance.
                    if (SingleComponent<SkillHelper>.Instance.IsEnemyDisable(skillData, unit, releaseID))
                    {
                        if (buffStats.ContainsKey(unit.Id) && buffStats[unit.Id] > 0)
                        {
                            buffStats[unit.Id] = 0;
                            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, unit, false, 0, false, true);
                        }

                        return;
                    }
                    if (SingleComponent<SkillHelper>.Instance.CheckInUnitArea(skillData.Config.SkillScope, skillData.Area, target.Position, unit, skillData.Forward))
                    {
                        SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, unit);//光环patch
                        // Units that cannot be selected keep their buff state, and their timer
                        // does not advance on this call.
                        if (unit.CantSelected)
                        {
                            return;
                        }

                        //暴击
                        bool isCrit = unitDamages.ContainsKey(unit.Id) || skillData.BattleField.FrameTimer.FixedTime - startTime > (Fix64)0.1f;

                        // isCrit is true once the unit has a timer or once more than 0.1 has
                        // passed since the start, so only units reached in that first 0.1 see
                        // false on their first call. isCrit is passed to AddBuff and decides
                        // whether later ticks use CheckDamagePercent.
                        if (!buffStats.ContainsKey(unit.Id) || buffStats[unit.Id] == 0)
                        {
                            //第一次进入
                            buffStats[unit.Id] = 1;
                            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, unit, true, releaseID, isCrit, true);
                        }

                        if (!unitDamages.ContainsKey(unit.Id))
                        {
                            unitDamages[unit.Id] = Fix64.zero;
                        }

                        //进入光环区域
                        if (existDamage)
                        {
                            //首次伤害
                            if (unitDamages[unit.Id] == Fix64.zero || unitDamages[unit.Id] >= checkTime)
                            {
                                Fix64 damage;
                                // The first tick, with the timer at zero, deals ReleaseDamage.
                                // Later ticks, once the timer reaches CheckTime, deal
                                // CheckDamagePercent when isCrit is true and it is positive, or
                                // ReleaseDamage otherwise. The timer then resets and gains 0.2 at
                                // the end of this call, so the next tick comes after about
                                // CheckTime/0.2 further calls.
                                if (unitDamages[unit.Id] == Fix64.zero)
                                {
                                    damage = fixedReleaseDamage;
                                }
                                else if (isCrit && checkDamage > 0)
                                {
                                    damage = checkDamage;
                                }
                                else
                                {
                                    damage = fixedReleaseDamage;
                                }

                                unitDamages[unit.Id] = Fix64.zero;

                                if (damage > 0)
                                {
                                    var dam = damage;
                                    if (skillData.Config.TimeDamage > 0)
                                    {
                                        // The bonus grows with elapsed time. For example, damage
                                        // 50, CheckTime 1, TimeDamage 0.1 and 3 elapsed give 50 +
                                        // 100*3/1*0.1 = 80.
                                        dam += 100 * (skillData.BattleField.FrameTimer.FixedTime - startTime) / checkTime * skillData.Config.TimeDamage;
                                    }
                                    // The Damage impact reads ReleaseDamage from the release data,
                                    // so the computed value is stored there before that impact is
                                    // started without awaiting.
                                    releaseData.SetFix64(DDataKeys.ReleaseDamage, dam);
                                    //造成伤害
                                    AImpactEffect impact = SkillDeployerFactory.CreateImpact("Damage");
                                    impact.DoTarget(battleField, releaseID, unit).Coroutine();
                                }

                                if (skillData.HitBackDist > 0 && !unit.IsDie)
                                {
                                    //击飞
                                    unit.MoveComponent?.PlayHitBack(skillData.HitBackDist, target.Position, skillData.UnitIID);
                                }

                                skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.UpdateTarget, releaseID, unit);
                                skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, unit);
                            }
                        }
                    }
                    else
                    {
                        // Leaving the area removes the buff only when AreaBuff is set; otherwise
                        // the buff stays on after the unit exits.
                        if (skillData.Config.AreaBuff && buffStats.ContainsKey(unit.Id) && buffStats[unit.Id] > 0)
                        {
                            //表记录的失效并且buff状态为打开状态
                            buffStats[unit.Id] = 0;
                            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, unit, false, 0, false, true);
                        }
                    }

                    // Every unit that has a timer gains 0.2 per call, inside or outside the area,
                    // so time spent outside still counts toward the next tick.
                    if (unitDamages.ContainsKey(unit.Id))
                    {
                        unitDamages[unit.Id] += 0.2f;
                    }
                });

                var isAreaBuff = skillData.Config.AreaBuff;

                // This retain is paired with RefRelease in the death handler, and the release
                // action returns both dictionaries to the pool.
                battleField.SkillRelease.RefRetain(releaseID);
                battleField.SkillRelease.AddReleaseAction(releaseID, () =>
                {
                    Pools.Release(unitDamages);
                    Pools.Release(buffStats);
                });

                skillData.SetDieTrigger();
                target.OnDead += () =>
                {
                    // If the release is already unavailable when the unit dies, this handler
                    // neither unregisters the action nor releases the reference.
                    if (battleField.UnAvailableSkill(releaseID))
                    {
                        return;
                    }

                    if (isAreaBuff)
                    {
                        // Buff removal is sent to every unit with an entry, including those whose
                        // flag is already 0.
                        buffStats.Foreach((key, value) =>
                        {
                            var unit = battleField.GetUnit(key);
                            if (unit != null)
                            {
                                SingleComponent<SkillHelper>.Instance.AddBuff(skillData, unit, false, 0, false, true);
                            }
                        });
                    }

                    battleField.MsgManager.Publish<long>(MsgKeys.RemoveBattleUpdateAction, actionId);
                    battleField.SkillRelease.RefRelease(releaseID);
                };
            }
            catch (Exception e)
            {
                // An exception during setup is logged, and the method still returns true.
                Log.Error(e);
            }

            await ETTask.CompletedTask;

            return true;
        }
    }
}
