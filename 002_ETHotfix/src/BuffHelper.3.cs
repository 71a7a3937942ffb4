/*
 * Buff handlers for the battle system, each taking a BuffData and an isAdd flag that is true when
 * the effect is applied or triggered and false when it is removed; several handlers act only on
 * the add call. Handlers keep their state between calls in the BuffData itself: LastIntValue and
 * LastFixValue hold accumulators, baselines or timers, LastPropertyValue holds the attribute
 * object given to the unit so removal can undo it, and OnceCount and RefCounter hold stack counts.
 * Many handlers fetch unit ids into a LongArray with GetUnitBySkillSite, resolve each through
 * BattleField.GetUnit, skip dead or missing units, and dispose the array when done. Child effects
 * go through SonBuffData with AddBuff, SelfBuff or EnemyBuff, and battle-log lines are written
 * only when GlobalConstant.PrintBattleLog is set.
 */
using System;
using System.Linq;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    public partial class BuffHelper: SingleComponent<BuffHelper>
    {
        /// <summary>
        /// Adds the unit's LastDamage into LastFixValue on each add call and fires the child effect
        /// once for every whole AccumulateCount reached. Example: a threshold of 100, 40 already
        /// stored and LastDamage 170 give 210, so count is 2 and 10 is carried over. Config.Attr
        /// chooses the side: 0 calls SelfBuff, anything else calls EnemyBuff.
        /// </summary>
        void AccumulateDamageBuff(BuffData buffData, bool isAdd) {
            if(isAdd) {
                // The threshold is read as an integer; zero or a negative value would make the
                // division meaningless, so it is logged as a configuration error and nothing is
                // accumulated.
                int accumulate = buffData.Other.QueryFix64(AddOtherKey.AccumulateCount).int_value;
                if(accumulate <= 0) {
                    Log.Error($"[{buffData.Config.Id}-{buffData.Config.BuffType}]Buff配置累积数量错误");
                    return;
                }

                // LastIntValue is set only by the ExceptTrigger branch below, so this call clears
                // the accumulator and returns without adding its own damage, and the next call
                // starts again from zero.
                if (buffData.LastIntValue > 0) {
                    buffData.LastIntValue = 0;
                    buffData.LastFixValue = Fix64.zero;
                    return;
                }
                buffData.LastFixValue += buffData.Unit.LastDamage;

                // Floor of the division gives the number of whole thresholds crossed; 99 of 100
                // gives 0 and nothing fires.
                int count = Fix64.Floor(buffData.LastFixValue / accumulate).int_value;

                if(GlobalConstant.PrintBattleLog) {
                    string x = string.Empty;
                    if(buffData.Config.BuffType == BuffType.ContinuousBuff && buffData.TargetUnit != null) {
                        x = "连续攻击" + UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId) + ",";
                    }
                    //单独记录一份累积数据
                    buffData.BattleField.BattleInfo.AddLog($"{x}累积{accumulate}伤害触发 {UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} : {buffData.LastFixValue}, 触发{count}次", buffData.Unit.IsEnemy);
                }

                if (count > 0) {
                    //添加除以后剩余的伤害
                    if (buffData.Other.QueryBoolean("ExceptTrigger", false)) {
                        // With ExceptTrigger the remainder is not subtracted here; the flag makes
                        // the following call wipe the whole accumulator instead.
                        buffData.LastIntValue = 1;
                    } else {
                        buffData.LastFixValue -= count * accumulate;
                    }
                    // The accumulator is consumed even when there is no child buff, so crossing a
                    // threshold without SonBuffData still resets progress.
                    if (buffData.SonBuffData != null) {
                        // With AccumulateMultiValue the count is handed to the child as OnceCount
                        // and the effect is applied once; otherwise it is applied count times in a
                        // row.
                        if (buffData.SonBuffData.Config.Other.QueryBoolean("AccumulateMultiValue", false)) {
                            buffData.SonBuffData.OnceCount = count;
                            if (buffData.Config.Attr == 0) {
                                SelfBuff(buffData, isAdd);
                            } else {
                                EnemyBuff(buffData, isAdd);
                            }
                        } else {
                            for (int i = 0; i < count; i++) {
                                if (buffData.Config.Attr == 0) {
                                    SelfBuff(buffData, isAdd);
                                } else {
                                    EnemyBuff(buffData, isAdd);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Counts HP lost since the previous call and fires the child effect once per
        /// AccumulateCount percent of MaxHp lost. Example: MaxHp 1000 and a setting of 10 give
        /// accHp 100; if HP falls from 1000 to 750, diff is 250, count is 2 and 50 is kept.
        /// </summary>
        private void AccumulateHpBuff(BuffData buffData, bool isAdd) {
            if (isAdd) {
                Fix64 accumulate = buffData.Other.QueryFix64(AddOtherKey.AccumulateCount);
                if(accumulate <= 0) {
                    Log.Error($"[{buffData.Config.Id}-{buffData.Config.BuffType}]Buff配置累积数量错误");
                    return;
                }
                
                int diff = 0;
                // LastIntValue holds the HP seen at the previous call; 0 means no baseline yet, so
                // the loss is measured from full health.
                if (buffData.LastIntValue == 0) {
                    diff = buffData.Unit.MaxHp - buffData.Unit.Hp;
                } else {
                    diff = buffData.LastIntValue - buffData.Unit.Hp;
                }
                // The baseline is stored before the diff check, so healing moves it up and later
                // losses are counted from the healed value instead of cancelling stored loss.
                buffData.LastIntValue = buffData.Unit.Hp;
                // A heal or no change gives diff zero or below and adds nothing, so the
                // accumulator never shrinks from healing.
                if(diff <= 0) {
                    return;
                }
                buffData.LastFixValue += diff;
                
                Fix64 accHp = accumulate / 100 * buffData.Unit.MaxHp;
                int count = Fix64.Floor(buffData.LastFixValue / accHp).int_value;
                if (count > 0) {

                    if(GlobalConstant.PrintBattleLog) {
                        buffData.BattleField.BattleInfo.AddLog($"累积损失生命值触发{count}次 {UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} : {buffData.LastFixValue}|{accHp}", buffData.Unit.IsEnemy);
                    }

                    //添加除以后剩余的生命值损失
                    buffData.LastFixValue -= count * accHp;

                    if (buffData.SonBuffData != null) {
                        for (int i = 0; i < count; i++) {
                            if (buffData.Config.Attr == 0) {
                                SelfBuff(buffData, isAdd);
                            } else {
                                EnemyBuff(buffData, isAdd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Buff+击退+眩晕
        /// </summary>
        private void HitBackAndDaze(BuffData buffData, bool isAdd) {
            // Runs only on add and only while the target is alive and IsClose is set on its data.
            if (isAdd && buffData.TargetUnit != null && !buffData.TargetUnit.IsDie && buffData.TargetUnit.UnitData.IsClose) {
                LongArray units = null;
                // A positive Area selects the land units of the enemy camp and filters them by
                // distance below; otherwise only the current target is hit.
                if(buffData.Area > 0) {
                    units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp,
                        SkillSite.Land, buffData.Unit, false);
                } else if(buffData.TargetUnit != null) {
                    units = LongArray.Create(1);
                    units.Add(buffData.TargetUnit.Id);
                } else {
                    units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp,
                        SkillSite.Target, buffData.Unit, false);
                }

                if(units == null) {
                    return;
                }

                int add = 0;
                for (int i = 0; i < units.Length; i++) {
                    var unit = buffData.BattleField.GetUnit(units[i]);
                    // Units with ResistHitBack, units without IsClose and units whose
                    // MoveComponent refuses CanHitBack are skipped.
                    if(unit != null && !unit.IsDie && unit.UnitData.IsClose && !unit.UnitData.ResistHitBack) {
                        var move = unit.MoveComponent;
                        //敌人可移动且未处于击退眩晕状态
                        if(move != null && move.CanHitBack()) {
                            //检测距离 检查目标中心
                            bool exec = buffData.Area <= 0 || Fix3.Distance2(unit.Position, buffData.Unit.Position) <= buffData.Area;
                            if(exec) {
                                // The source id passed to the knock-back is 0 when there is no
                                // FromUnit.
                                move.PlayHitBack(buffData.FromUnit?.Id ?? 0);
                                // AddBuff returns a count that is summed, so the sound plays once
                                // and only if at least one unit received the child buff.
                                add += AddBuff(buffData.SonBuffData, unit, buffData.Unit);
                            }
                        }
                    }
                }
                if(add > 0) {
                    buffData.PlayAudio();
                }
                units.Dispose();
                units = null;
            }
        }

        /// <summary>
        /// Uses a battlefield message named buff_ plus the config id so that every holder of this
        /// buff can react when another holder gains or loses it. On add it announces itself,
        /// subscribes, raises its RefCounter once per matching unit already present, then checks
        /// whether the child buff should be active.
        /// </summary>
        void AmountEvent(BuffData buffData, bool isAdd) {
            string msg = $"buff_{buffData.Config.Id}";
            // On removal the handler is unsubscribed before publishing, so this buff does not
            // react to its own removal message.
            if (!isAdd) {
                buffData.Unsubscribe<bool>(msg, OnAmountChange);
                buffData.BattleField.MsgManager.Publish(msg, isAdd);
                return;
            }

            // Publishing before subscribing means this buff's own handler is not yet registered
            // when its arrival is announced.
            buffData.BattleField.MsgManager.Publish(msg, isAdd);
            buffData.Subscribe<bool>(msg, OnAmountChange, true);

            //如果其他单位已经存在此buff，那么当前单位增加对应数量

            var enemys = buffData.BattleField.BattleUnit.GetSiteUnitsByCamp(
                BattleCamp.Enemy, buffData.Unit.UnitData.Site);

            // The local handler ignores the add or remove flag and just re-checks the threshold
            // for the captured buffData.
            void OnAmountChange(bool anyAdd) {
                CheckReleaseCondition(buffData);
            }

            if (enemys == null || enemys.Length <= 0) {
                return;
            }

            for (int i = 0; i < enemys.Length; i++) {
                var unit = buffData.BattleField.GetUnit(enemys[i]);
                // Each living unit from the enemy-camp list at the owner's Site whose RefData.Id
                // matches the owner's adds one to RefCounter.
                if (unit != null && !unit.IsDie && unit.RefData.Id == buffData.Unit.RefData.Id) {
                    buffData.RefCounter.Retain();
                }
            }

            CheckReleaseCondition(buffData);
        }

        /// <summary>
        /// Turns the child buff on or off by comparing RefCounter.RefCount with Config.Value.
        /// Example: Value 3 and RefCount 3 add SonBuffData through AddRefBuff; RefCount 2 removes
        /// it if present. A buff with no UnitBuffComponent parent is left alone.
        /// </summary>
        void CheckReleaseCondition(BuffData buffData) {
            if(buffData.GetParent<UnitBuffComponent>() == null) {
                return;
            }
            var component = buffData.GetParent<UnitBuffComponent>();
            if (buffData.Config.Value <= buffData.RefCounter.RefCount) {
                component.AddRefBuff(buffData.SonBuffData, buffData.Unit);
            } else {
                //释放Buff
                if (component.ExistBuff(buffData.SonBuffData.Id)) {
                    component.RemoveBuff(buffData.SonBuffData.Id);
                }
            }
        }

        /// <summary>
        /// Gives every living same-name unit of the owner's camp an attack bonus of Value percent
        /// per other such unit, capped at MaxCount times that step, and switches their motions to
        /// the alternate animations. Example: Value 10, MaxCount 3, Area 0 and five such units give
        /// 0.1 times 4 = 0.4, capped to 0.3.
        /// </summary>
        void SameUnitDamage(BuffData buffData, bool isAdd) {

            if(buffData.Unit != null) {

                int count = buffData.OnceCount;

                Fix64 dmgper = buffData.Value / 100;

                var data = buffData.Unit.TeamData.BattleData;
                // The team's per-unit tally moves up by 1 on add and down by 1 on removal before
                // the units are counted again.
                data.AddUnitNum(buffData.Unit.UnitId, isAdd ? 1 : -1);

                //获取战场上所有同名单位数量
                var arr = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp,
                    SkillSite.AllSameUnit, buffData.Unit, false);

                if(arr == null) {
                    return;
                }

                //最大战斗加成
                Fix64 maxAdd = buffData.MaxCount * dmgper;

                //不包含自身
                int cnt = (buffData.Area <= 0) ? 1 : 0;
                // cnt is 1 when Area is zero or below, which leaves the owner out of the count;
                // with a positive Area every unit counts.
                Fix64 realAdd = Fix64.Min(dmgper * (arr.Count - cnt), maxAdd);

                // The attribute group key is built from 101 and the buff id, so each buff writes
                // to its own group, and SetAttr replaces the value, so repeated calls reset the
                // bonus rather than stacking it.
                long type = AttrType.BuildKey(101, buffData.BuffId);
                for (int i = 0; i < arr.Count; i++) {
                    var unit = buffData.BattleField.GetUnit(arr[i], false);
                    if(unit != null && !unit.IsDie) {
                        
                        //数量小于最小判定直接移除加成
                        if(arr.Count <= cnt) {
                            // When no other same-name unit remains, the motion overrides are
                            // cleared with empty strings and the whole attribute group is removed.
                            unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Attack, string.Empty);
                            unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Move, string.Empty);
                            unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Idle, string.Empty);
                            unit.UnitData.Groups.Clear(type);
                            continue;
                        }

                        unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Attack, "Attack2");
                        unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Move, "Move2");
                        unit.UnitData.BattleData.SetOther(GlobalConstant.Motion_Idle, "Idle2");

                        var group = unit.UnitData.Groups.GetGroup(type);
                        group.SetAttr(AttrType.AtkPercent, realAdd);
                    }
                }
                arr.Dispose();
            }
        }

        /// <summary>
        /// 同名单体加Buff
        /// </summary>
        private void SameUnitBuff(BuffData buffData, bool isAdd) {
            if(buffData.SonBuffData == null) {
                return;
            }

            // The threshold is a count of units, read as an integer from the LowHpLine key.
            int num = buffData.Other.QueryFix64(AddOtherKey.LowHpLine).int_value;

            //发生过移除的同名单位数量小于触发条件
            if(num == 0 && !isAdd) {
                return;
            }

            //获取战场上所有同名单位
            var arr = buffData.BattleField.BattleUnit.GetUnitBySkillSite(
                buffData.Unit.UnitData.RealCamp, SkillSite.AllSameUnit, buffData.Unit, false);

            if (arr == null) {
                return;
            }

            if (num > 0) {
                //发生增加 - 数量不足
                bool c1 = isAdd && arr.Count < num;
                //发生移除 - 剩余数量满足
                bool c2 = !isAdd && arr.Count >= num;
                // The array is disposed here because the method leaves before the disposal at the
                // end.
                if (c1 || c2) {
                    arr.Dispose();
                    return;
                }
            }

            int add = 0;
            for (int i = 0; i < arr.Length; i++) {
                var unit = buffData.BattleField.GetUnit(arr[i]);
                if (unit != null && !unit.IsDie) {
                    //检测距离 检查目标中心
                    bool exec = !isAdd || buffData.Area <= 0 || Fix3.Distance2(unit.Position, buffData.Unit.Position) <= buffData.Area;
                    if (exec) {
                        if (isAdd) {
                            add += AddBuff(buffData.SonBuffData, unit, buffData.Unit);
                        } else {
                            unit.BuffComponent.RemoveBuff(buffData.SonBuffData.Id);
                        }
                    }
                }
            }
            if(add > 0) {
                buffData.PlayAudio();
            }

            arr.Dispose();
            arr = null;
        }

        /// <summary>
        /// On add, picks one random eligible unit and turns it to the owner's side by applying the
        /// main skill of the unit named by MutinyID, and registers a callback that undoes it when
        /// the effect ends.
        /// </summary>
        private void MutinySpread(BuffData buffData, bool isAdd) {
            if (!isAdd) {
                return;
            }
            if (buffData.Unit != null) {
                //获取战场上所有目标
                var arr = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp,
                    SkillSite.All, buffData.Unit, false);

                //过滤敌方阵营和判定目标
                bool filter = false;
                for (int i = 0; i < arr.Length; i++) {
                    var unit = buffData.BattleField.GetUnit(arr[i]);
                    //规则 - BOSS/城堡不会被倒戈
                    //倒戈目标 取消沉默目标
                    if(unit == null || unit.IsBoss || unit.IsCastle || unit.UnitData.IsCharger || unit.UnitData.RealCamp == buffData.Unit.UnitData.RealCamp || buffData.BattleField.BattleUnit.GetMutinyTime(unit.Id) > 0) {
                        arr[i] = 0;
                        filter = true;
                    }
                }

                if (filter) {
                    // Refresh runs only when at least one entry was set to 0, and the length is
                    // read again afterwards for the random pick.
                    arr.Refresh();
                }

                if(arr.Length > 0) {
                    //随机取目标
                    var target = buffData.BattleField.GetUnit(arr[buffData.Unit.Random.Next(0, arr.Length)]);
                    //已经在倒戈状态
                    if (buffData.BattleField.BattleUnit.GetMutinyTime(target.Id) < 0) {
                        var sub = buffData.BattleField.GetUnit(buffData.Unit.UnitData.MutinyID);
                        //开始倒戈
                        if(sub != null && AddMutiny(target, sub)) {
                            var skillData = sub.SkillComponent?.MainSkill;
                            if(skillData != null) {
                                SkillHelper.Instance.AddBuff(skillData, target, true);
                                // The callback removes the skill's buffs from the target and
                                // releases the related skill at the target's position, restoring
                                // its side.
                                target.UnitData.MutinyOverAction = () => {
                                    //恢复阵营
                                    SkillHelper.Instance.AddBuff(skillData, target, false);
                                    skillData.ReleaseRelativSkill(skillData.ReleaseID, target.Position, false);
                                };
                                //事件派发 提供小怪血条变化
                                buffData.BattleField.BattleUnit.SetMutinyUnit(target.Id, skillData.LastTime, skillData.UnitIID);

                                if (isAdd && GlobalConstant.PrintBattleLog) {
                                    buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}]击杀敌人，倒戈传染" +
                                        $"[{UnitHelper.Instance.GetUnitFullName(target.UnitId)}]" , buffData.Unit.IsEnemy);
                                }
                            }
                        }
                    }
                }
                arr.Dispose();
                arr = null;
            }
        }

        /// <summary>
        /// Changes the unit's skill damage bonus by Value percent per stack. On add the change is
        /// OnceCount stacks; on removal it is the negative of all RefCounter stacks for a reusable
        /// buff, or of OnceCount otherwise. Example: Value 20 with three reused stacks removes 0.2
        /// times 3 = 0.6.
        /// </summary>
        private void SkillDamageUp(BuffData buffData, bool isAdd) {
            if (buffData.Unit != null) {
                int count = buffData.OnceCount;
                if (!isAdd) {
                    count = buffData.IsReuse ? -buffData.RefCounter.RefCount : -buffData.OnceCount;
                }
                Fix64 changeValue = (buffData.Value / 100) * count;
                // The buff type number is passed as the key, so every buff of this type shares one
                // bonus slot in UpdateBuff.
                buffData.Unit.BattleUnitData.UpdateBuff((int)buffData.Config.BuffType, changeValue, false);
                if(isAdd && GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}]技能伤害提升[{changeValue}]", buffData.Unit.IsEnemy);
                }
            }
        }
        /// <summary>
        /// On add, passes the owner's LastVoidFire buff to one other unit: after sorting candidates
        /// by UnitAIHighMaxHpScoreSort, the first living unit without that buff receives it, plus
        /// VoidFire when the owner has it and the target lacks it.
        /// </summary>
        private void FireTransmit(BuffData buffData, bool isAdd) {
            if (buffData.Unit != null && isAdd) {
                BuffData lastBuff = buffData.Unit.BuffComponent.GetBuff(BuffType.LastVoidFire);
                if (lastBuff == null) { return; }

                var arr = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp,
                    SkillSite.All, buffData.Unit, false);

                if (arr.Length > 0) {
                    //血量最高单位
                    BattleSortHelper.SortQ(arr, buffData.BattleField, BattleCompareUtil.UnitAIHighMaxHpScoreSort,
                        buffData.Unit, buffData.Unit.GetComparePos());

                    for (int i = 0; i < arr.Length; i++) {
                        var unit = buffData.BattleField.GetUnit(arr[i]);
                        if (unit != null && !unit.IsDie && !unit.BuffComponent.ExistBuff(BuffType.LastVoidFire)) {
                            AddBuff(lastBuff, unit, buffData.FromUnit);

                            var vfBuff = buffData.Unit.BuffComponent.GetBuff(BuffType.VoidFire);
                            if (vfBuff != null && !unit.BuffComponent.ExistBuff(BuffType.VoidFire)) {
                                AddBuff(vfBuff, unit, buffData.FromUnit);
                            }

                            //BUFF传递层数对刷新
                            var b1 = GetExistBuff(lastBuff, unit);
                            // After the transfer the receiver's stack count is raised to the
                            // owner's if it is lower, and never lowered.
                            if(b1 != null && b1.RefCounter.RefCount < lastBuff.RefCounter.RefCount) {
                                b1.RefCounter.Reset(lastBuff.RefCounter.RefCount);
                            }

                            if (GlobalConstant.PrintBattleLog) {
                                buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}]虚空火焰[{lastBuff.RefCounter.RefCount}]层传递给[{UnitHelper.Instance.GetUnitFullName(unit.UnitId)}]", buffData.Unit.IsEnemy);
                            }
                            // Only one unit receives the fire per call.
                            break;
                        }
                    }
                }
                arr.Dispose();
                arr = null;
            }
        }

        private void TwilightImprintDamage(BuffData buffData, bool isAdd) {
        }

        private void TwilightImprintBroken(BuffData buffData, bool isAdd) {
        }

        /// <summary>
        /// Adds Value percent times the stack count to SummonDamage in the team's attribute group
        /// 101. AddAttr accumulates, so removal undoes the add by using the negative of the same
        /// count rule as SkillDamageUp.
        /// </summary>
        private void AllSummonDamage(BuffData buffData, bool isAdd) {
            if(buffData.Unit == null || buffData.Unit.IsDie || buffData.Unit.UnitData.TeamData == null || buffData.Unit.UnitData.TeamData.IsDisposed) {
                return;
            }
            int count = buffData.OnceCount;
            if (!isAdd) {
                count = buffData.IsReuse ? -buffData.RefCounter.RefCount : -buffData.OnceCount;
            }
            Fix64 changeValue = (buffData.Value / 100) * count;
            buffData.Unit.UnitData.TeamData.Groups.Refresh(101L, group => {
                group.AddAttr(AttrType.SummonDamage, changeValue);
            });

            // This log line goes to the Unity log only in editor mode, and only when battle
            // logging and this battlefield's EnableLog are both on.
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog) {
                Log.Info($"全队召唤物伤害上升 {changeValue}");
            }
        }

        /// <summary>
        /// Same stacking rule as AllSummonDamage but for SummonCrit; the division by 100 happens
        /// inside the refresh callback. Example: Value 5 and count 2 give changeValue 10, the log
        /// shows 10%, and 0.1 is added.
        /// </summary>
        private void AllSummonCrit(BuffData buffData, bool isAdd) {
            if (buffData.Unit == null || buffData.Unit.IsDie || buffData.Unit.UnitData.TeamData == null || buffData.Unit.UnitData.TeamData.IsDisposed) {
                return;
            }
            int count = buffData.OnceCount;
            if (!isAdd) {
                count = buffData.IsReuse ? -buffData.RefCounter.RefCount : -buffData.OnceCount;
            }
            Fix64 changeValue = buffData.Value * count;
            buffData.Unit.UnitData.TeamData.Groups.Refresh(101L, group => {
                group.AddAttr(AttrType.SummonCrit, changeValue/100);
            });

            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog) {
                Log.Info($"全队召唤物暴击率变化 {changeValue}%");
            }
        }

        /// <summary>
        /// Makes the owner, or its master when the owner has a MasterID, cast its first Summon-type
        /// skill at the target's position.
        /// </summary>
        private void DoSelfSummon(BuffData buffData, bool isAdd) {
            if(!isAdd || buffData.TargetUnit == null) {
                return;
            }
            var unit = buffData.Unit;
            if(unit != null && unit.UnitData.MasterID > 0) {
                unit = buffData.BattleField.GetUnit(unit.UnitData.MasterID);
            }
            if(unit == null || unit.IsDie) {
                return;
            }

            var component = unit.SkillComponent;
            if(component != null && component.SkillDatas != null) {
                for (int i = 0; i < component.SkillDatas.Count; i++) {
                    var skill = component.SkillDatas[i];
                    if(skill != null && skill.Config != null && skill.Config.SkillType == SkillType.Summon) {
                        // num starts as SummonNum and, when a cap and a summon list exist, is
                        // limited to the free places. Example: SummonNum 2, cap 5 and 4 existing
                        // give 1, so the skill is cast; with 5 existing num is 0 and the method
                        // returns.
                        int num = skill.SummonNum;
                        if(skill.Config.SummonUpper > 0 && skill.SummonUnit != null) {
                            num = Mathf.Min(skill.SummonNum, skill.Config.SummonUpper - skill.SummonUnit.Length);
                        }
                        if(num <= 0) {
                            return;
                        }
                        // num only decides whether the cast happens and is not passed to
                        // ReleaseSkill.
                        skill.ReleaseSkill(buffData.TargetUnit.Position, false);
                        break;
                    }
                }
            }
        }

        private void ImmortalRevive(BuffData buffData, bool isAdd) {
        }

        private void DeadMasterRevive(BuffData buffData, bool isAdd) {
        }

        /// <summary>
        /// Raises the owner's max HP by Value percent of the target unit's MaxHp. The PropertyValue
        /// handed to UnitAttr.Refresh is kept in LastPropertyValue, and removal sets that same
        /// object's Value to zero instead of refreshing again.
        /// </summary>
        private void AddHpUpLimit(BuffData buffData, bool isAdd) {
            if (buffData.Unit == null || buffData.TargetUnit == null) {
                return;
            }
            Fix64 value = buffData.Value / 100;
            int baseHp = buffData.TargetUnit.MaxHp;
            Fix64 addHp = Fix64.New(baseHp) * value;
            if(isAdd) {
                buffData.LastPropertyValue = PropertyValue.Create(addHp);
                buffData.Unit.UnitAttr.Refresh(AttrType.FixHp, buffData.LastPropertyValue);
                buffData.BattleField.RefreshTeamHp(buffData.Unit.TeamData);
                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 增加基于{UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId)}基础生命值[{buffData.Value}%]生命值上限 [{addHp}]", buffData.Unit.IsEnemy);
                }
            } else {
                //移除
                var team = buffData.Unit.TeamData;
                // Before the bonus is removed, the owner is healed by the bonus times its
                // missing-HP fraction. Example: a bonus of 200 at 75 percent HP heals 200 times
                // 0.25 = 50.
                var lostPer = Fix64.one - buffData.Unit.HpPercent;
                //增加的生命值中损失的对应的生命值
                var lostHp = addHp * lostPer;
                //补足基础生命值上限相应的比例的当前生命值
                if (lostHp > Fix64.zero && !buffData.Unit.IsDie) {
                    buffData.Unit.LifeComponent?.DoCure(lostHp.int_value, buffData.TargetUnit, "Custom", true, buffData.GetSkillKind(), -1, buffData);
                }

                if (buffData.LastPropertyValue != null) {
                    buffData.LastPropertyValue.Value = Fix64.zero;
                    buffData.LastPropertyValue = null;
                }
                // Team HP is refreshed after the bonus is zeroed, so team totals reflect the lower
                // maximum.
                buffData.BattleField.RefreshTeamHp(team);
                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 移除基于{UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId)}基础生命值[{buffData.Value}%]生命值上限", buffData.Unit.IsEnemy);
                }
            }
        }

        /// <summary>
        /// Same add and removal steps as AddHpUpLimit, but the bonus is the flat Value, so the heal
        /// on removal is Value times the missing-HP fraction.
        /// </summary>
        private void AddHpUpLimitValue(BuffData buffData, bool isAdd) {
            //纯加值 不用暂存值
            if (buffData.Unit == null || buffData.TargetUnit == null) {
                return;
            }
            Fix64 addValue = buffData.Value;
            if (isAdd) {
                buffData.LastPropertyValue = PropertyValue.Create(addValue);
                buffData.Unit.UnitAttr.Refresh(AttrType.FixHp, buffData.LastPropertyValue);
                buffData.BattleField.RefreshTeamHp(buffData.Unit.TeamData);
                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 增加基于{UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId)}基础生命值[{buffData.Value}%]生命值上限 [{addValue}]", buffData.Unit.IsEnemy);
                }
            } else {
                //移除
                var team = buffData.Unit.TeamData;
                var lostPer = Fix64.one - buffData.Unit.HpPercent;
                //增加的生命值中损失的对应的生命值
                var lostHp = addValue * lostPer;
                //补足基础生命值上限相应的比例的当前生命值
                if (lostHp > Fix64.zero && !buffData.Unit.IsDie) {
                    buffData.Unit.LifeComponent?.DoCure(lostHp.int_value, buffData.TargetUnit, "Custom", true, buffData.GetSkillKind(), -1, buffData);
                }

                if (buffData.LastPropertyValue != null) {
                    buffData.LastPropertyValue.Value = Fix64.zero;
                    buffData.LastPropertyValue = null;
                }
                buffData.BattleField.RefreshTeamHp(team);
                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 移除基于{UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId)}基础生命值[{buffData.Value}%]生命值上限", buffData.Unit.IsEnemy);
                }
            }
        }

        /// <summary>
        /// Applies Value divided by 100 as a SkillCD attribute. On removal the attribute is zeroed
        /// and the main skill's elapsed time is rescaled so the fraction of cooldown already done
        /// stays the same. Removal expects an earlier add to have set LastPropertyValue.
        /// </summary>
        private void SkillCooldownDec(BuffData buffData, bool isAdd) {
            if (buffData.Unit == null) {
                return;
            }
            Fix64 value = buffData.Value / 100;
            if (isAdd) {
                buffData.LastPropertyValue = PropertyValue.Create(value);
                buffData.Unit.UnitAttr.Refresh(AttrType.SkillCD, buffData.LastPropertyValue);
                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 技能冷却缩减{buffData.Value}%", buffData.Unit.IsEnemy);
                }
            } else {
                if (buffData.Unit.SkillComponent?.MainSkill != null) {
                    //保持战斗SKILL冷却进度相同
                    Fix64 curcd = buffData.Unit.SkillComponent.MainSkill.CoolTime;
                    Fix64 passCd = buffData.Unit.SkillComponent.MainSkill.PassTime;
                    // The fraction is taken while the reduction still applies. Example: 2 of 8
                    // seconds passed gives 0.25; if CoolTime becomes 10 after the reduction is
                    // gone, the elapsed time is reset to 2.5.
                    Fix64 per = passCd / curcd;
                    buffData.LastPropertyValue.Value = Fix64.zero;
                    buffData.LastPropertyValue = null;
                    // CoolTime is read again after zeroing because it reflects the attribute
                    // change.
                    Fix64 newCd = buffData.Unit.SkillComponent.MainSkill.CoolTime;
                    Fix64 ntimec = newCd * per;
                    buffData.Unit.SkillComponent.MainSkill.ResetTime(ntimec, false);
                } else {
                    buffData.LastPropertyValue.Value = Fix64.zero;
                    buffData.LastPropertyValue = null;
                }

                if (GlobalConstant.PrintBattleLog) {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 技能冷却缩减{buffData.Value}%移除", buffData.Unit.IsEnemy);
                }
            }

        }

        /// <summary>
        /// Deals DamagePercent of the owner's current HP as damage, credited to the target unit,
        /// once per add call.
        /// </summary>
        private void CurHpDamage(BuffData buffData, bool isAdd) {
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie || buffData.TargetUnit == null) {
                return;
            }

            //本次没伤害 但是是BOSS的情况
            if(buffData.Value.flt_value == 0 && buffData.Unit.IsBoss) {
                return;
            }

            var life = buffData.Unit.LifeComponent;
            if(life == null) {
                return;
            }

            // The HP share is computed in float and truncated to an integer.
            int hp = (int)(life.CurHp * buffData.DamagePercent.flt_value / 100f);

            //BOSS增加伤害限制 没有限制默认降伤
            Fix64 limit = buffData.Other.QueryFix64(AddOtherKey.DamageLimit);
            // A positive DamageLimit caps the hit at that percent of FromUnit's BaseAttack;
            // without a limit a boss takes half. Example: CurHp 5000 at 10 percent gives 500; a
            // limit of 200 with BaseAttack 150 caps it at 300.
            if(limit > Fix64.zero) {
                limit = limit / 100 * buffData.FromUnit.UnitData.BaseAttack;
                if(hp > limit) {
                    hp = limit.int_value;
                }
            } else if ( buffData.Unit.IsBoss) {
                hp /= 2;
            }

            buffData.Unit.Damage(hp, false, buffData.TargetUnit.Id, 50, 0, buffData);

            if (GlobalConstant.PrintBattleLog) {
                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 受到[{buffData.DamagePercent}%]当前生命值伤害 [{hp}]", buffData.Unit.IsEnemy);
            }
        }

        /// <summary>
        /// Deals DamagePercent of the owner's MaxHp, computed in Fix64, with the same DamageLimit
        /// cap as CurHpDamage but no halving for bosses.
        /// </summary>
        private void MaxHpDamage(BuffData buffData, bool isAdd) {
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie || buffData.TargetUnit == null) {
                return;
            }

            var life = buffData.Unit.LifeComponent;
            if (life == null) {
                return;
            }

            int hp = (buffData.DamagePercent/100 * life.MaxHp).int_value;
            Fix64 limit = buffData.Other.QueryFix64(AddOtherKey.DamageLimit);
            if (limit > Fix64.zero) {
                limit = limit / 100 * buffData.FromUnit.UnitData.BaseAttack;
                if (hp > limit) {
                    hp = limit.int_value;
                }
            }

            if (GlobalConstant.PrintBattleLog) {
                buffData.BattleField.BattleInfo.AddLog($"{buffData.Unit.GetName()} 受到[{buffData.DamagePercent}%]最大生命值伤害 [{hp} = {buffData.DamagePercent} * {life.MaxHp}]", buffData.Unit.IsEnemy);
            }
            // Damage is credited to FromUnit, or to TargetUnit when FromUnit is the owner itself.
            var acter = buffData.FromUnit != buffData.Unit ? buffData.FromUnit : buffData.TargetUnit;
            buffData.Unit.Damage(hp, false, acter.Id, 50, 0, buffData);
        }

        /// <summary>
        /// Deals periodic chain damage to monsters only, at most once per Config.CheckTime seconds.
        /// </summary>
        private void AttrChainTM(BuffData buffData, bool isAdd) {
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie || buffData.TargetUnit == null) {
                return;
            }
            //只对怪物生效
            if (!buffData.Unit.UnitData.IsMonster) {
                return;
            }

            //创建多个实例 做时间区分
            if (buffData.LastFixValue > buffData.Unit.BattleField.FrameTimer.FixedTime) {
                return;
            }
            buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime + buffData.Config.CheckTime;

            //属性连锁造成的伤害 中毒计算公式
            int hp = (int)(buffData.Damage * buffData.DamagePercent.flt_value / 100f);
            buffData.Unit.Damage(hp, false, buffData.TargetUnit.Id, 50, 0, buffData);

            if (GlobalConstant.PrintBattleLog) {
                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 受到属性{buffData.BuffAttr}连锁伤害 {hp}", buffData.Unit.IsEnemy);
            }
        }
    }
}
