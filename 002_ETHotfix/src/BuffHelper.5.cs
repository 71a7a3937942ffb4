/*
 * Handlers for buff effects in battle. Each handler takes a BuffData and an isAdd flag that says
 * whether the effect is being applied (or triggered) or removed. Most handlers first return when
 * the owning unit is missing or dead. They then deal damage through SubUnit.Damage, heal through
 * LifeComponent.DoCure, change attributes through GlobalAttrHelper, or add and remove the child
 * buff held in SonBuffData. State that must survive between calls lives on the BuffData in
 * LastIntValue, LastLongValue and LastFixValue, and each handler gives those fields its own
 * meaning. Some handlers also use shared keyed stores such as BattleData and the battle info
 * DData. Timer callbacks and message subscriptions re-check the buff before they act.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public partial class BuffHelper : SingleComponent<BuffHelper>
    {
        /// <summary>
        /// 触发一段伤害
        /// </summary>
        private void TriggerDamage(BuffData buffData, bool isAdd)
        {
            // Damage is dealt only when the effect fires. Removing the buff has nothing to undo.
            if (!isAdd)
            {
                return;
            }

            // GetTarget picks the unit that takes the hit. A missing or dead target means no
            // damage this tick.
            SubUnit target = GetTarget(buffData);
            if (target == null || target.IsDie)
            {
                return;
            }

            // The source unit is needed for its damage formula and its id. If it is gone while the
            // buff is still alive, explore battles only warn, other battles log an error, and both
            // skip the hit.
            SubUnit from = buffData.FromUnit;
            if (from == null || from.IsDisposed || from.UnitData == null)
            {
                string error = $"来源单位为空: {buffData.BattleType} {buffData.IsDisposed} {buffData.FromUnit?.UnitId ?? 0}";
                if (buffData.BattleType == BattleType.Explore)
                {
                    Log.Warning(error);
                    return;
                }
                Log.Error(error);
                // 单位对象已经释放，需要修改逻辑;
                // 走到这里说明buff时效性还存在，所以需要进行容错
                return;
            }

            // Damage is either a percentage of the source's own damage calculation against the
            // target, or the flat configured Value. DamagePercent is divided by 100, so 150
            // becomes a factor of 1.5.
            Fix64 damage;
            // 伤害
            if (buffData.DamagePercent > 0)
            {
                damage = buffData.FromUnit.GetDamage(target.Id, buffData.DamagePercent / 100);
            }
            else
            {
                damage = buffData.Value.int_value;
            }

            // 直接伤害
            Fix64 adrPercent = Fix64.one;
            // Abnormal damage is scaled by 1 minus the target's reduction plus the source's bonus.
            // For example, a reduction of 0.3 and a bonus of 0.1 give 0.8, so 1000 damage becomes
            // 800.
            if (buffData.Abnormal)
            {
                adrPercent = Fix64.one - target.UnitData.AbnormalDamageReduce;
                if (buffData.FromUnit?.UnitData != null)
                {
                    adrPercent += buffData.FromUnit.UnitData.ToAbnormalDamage;
                }

                // The multiplier is clamped up to CommonConfig.MinDamagePercent, so a large
                // reduction cannot cancel the hit entirely.
                if (adrPercent < CommonConfig.MinDamagePercent)
                {
                    adrPercent = CommonConfig.MinDamagePercent;
                }

                damage *= adrPercent;
            }

            // Passing sourceBuff lets the damage pipeline attribute this hit to the buff and not
            // to a normal attack.
            target.Damage(damage.int_value, false, buffData.FromUnit.Id, sourceBuff: buffData);
        }

        /// <summary>
        /// On add, this adds virtual HP worth Damage percent of Value. It also arms one delayed
        /// heal that later converts part of the stored amount (LastIntValue) into real healing. On
        /// removal, hpValue stays 0 and UpdateVirtualHp is called with isAdd false.
        /// </summary>
        private void CureVirtualHp(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }

            int hpValue = 0;
            if (isAdd)
            {
                // LastFixValue holds a battle time before which re-triggering is ignored. Zero
                // means no cooldown has been set yet.
                if (buffData.LastFixValue != Fix64.zero && buffData.Unit.BattleField.FrameTimer.FixedTime < buffData.LastFixValue)
                {
                    return;
                }

                // LastLongValue set to 1 marks a heal timer as pending, so repeated triggers do
                // not stack extra timers. The callback resets it to 0.
                if (buffData.LastLongValue == 0)
                {
                    buffData.LastLongValue = 1;

                    // 濒死恢复时间间隔
                    buffData.CancelTask();
                    // Any earlier task is cancelled and a fresh cancellation source is created, so
                    // CancelTask can abort this pending heal.
                    buffData.Cancel = BattleComponent.Create<BattleCancellationTokenSource>(buffData.BattleField);
                    Fix64 intevalTime = buffData.Other.QueryFix64("Time");
                    // The Id is captured so the callback can do nothing if, by the time the delay
                    // ends, the BuffData has been disposed or now carries another Id.
                    long buffId = buffData.Id;
                    buffData.Unit.BattleField.FrameTimer.Delay(intevalTime.MicroSec(), () =>
                    {
                        if (buffData.IsDisposed || buffData.Id != buffId)
                        {
                            return;
                        }

                        buffData.CancelTask();
                        buffData.LastLongValue = 0;
                        // With no stored amount left, the callback only clears the pending flag
                        // and the task.
                        if (buffData.LastIntValue <= 0)
                        {
                            return;
                        }

                        // The heal is the stored amount scaled by DamagePercent. For example,
                        // LastIntValue 400 with DamagePercent 50 gives 400 / 100 * 50 = 200.
                        int healValue = (buffData.LastIntValue / Fix64.hundred * buffData.DamagePercent).int_value;
                        if (GlobalConstant.PrintBattleLog)
                        {
                            BattleInfo battleInfo = buffData.BattleField.BattleInfo;
                            battleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}虚血回复 : {healValue} = {buffData.LastIntValue} " +
                                              $"* {(buffData.DamagePercent / 100).Format(4, false)}", buffData.Unit.IsEnemy);
                        }

                        // The virtual pool is cleared before the real heal. A new cooldown of
                        // "Inteval" is then set from the current battle time.
                        BuffHelper.Instance.UpdateVirtualHp(buffData, false);
                        buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime + buffData.Other.QueryFix64("Inteval");
                        buffData.Unit.LifeComponent.DoCure(healValue, buffData.FromUnit, "None", skillKind:buffData.GetSkillKind(),sourceBuffData:buffData);
                    }, buffData.Cancel.Token, null);

                }

                // For example, Damage 30 and Value 1000 give 30 / 100 * 1000 = 300 virtual HP. A
                // result of zero or less adds nothing and skips the update.
                hpValue = (buffData.Damage / Fix64.hundred * buffData.Value).int_value;
                if (hpValue <= 0)
                {
                    return;
                }
            }

            // On removal hpValue is still 0, so this call only takes the virtual HP away.
            BuffHelper.Instance.UpdateVirtualHp(buffData, isAdd, hpValue);
        }

        // 濒死结算虚血回复
        private void DyingCureVirtualHp(BuffData buffData, bool isAdd)
        {
            // When the unit is dying, every CureVirtualHp buff on it that still holds an amount is
            // settled at once instead of waiting for its timer. The same formula, pool clearing
            // and cooldown as the timer callback are used.
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }

            // GetBuffList can return null when the unit has no such buffs, and then nothing
            // happens.
            List<long> buffIds = buffData.Unit.BuffComponent.GetBuffList(BuffType.CureVirtualHp);
            if (buffIds != null)
            {
                for (int i = 0; i < buffIds.Count; i++)
                {
                    BuffData buff = buffData.Unit.BuffComponent.GetBuff(buffIds[i]);
                    if (buff == null || buff.IsDisposed || buff.LastIntValue <= 0)
                    {
                        continue;
                    }

                    buffData.CancelTask();
                    // Clearing the pending flag lets that virtual HP buff arm a new timer on its
                    // next trigger.
                    buff.LastLongValue = 0;
                    // This is the same conversion as the timer: LastIntValue 400 at DamagePercent
                    // 50 heals 200.
                    int healValue = (buff.LastIntValue / Fix64.hundred * buff.DamagePercent).int_value;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleInfo battleInfo = buff.BattleField.BattleInfo;
                        battleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buff.Unit.UnitId)}濒死虚血回复 : {healValue} = {buff.LastIntValue} " +
                                          $"* {(buff.DamagePercent / 100).Format(4, false)}", buff.Unit.IsEnemy);
                    }

                    BuffHelper.Instance.UpdateVirtualHp(buff, false);
                    buff.LastFixValue = buff.Unit.BattleField.FrameTimer.FixedTime + buff.Other.QueryFix64("Inteval");
                    // The heal is credited to this dying buff's source, skill kind and buff, not
                    // to the virtual HP buff that held the amount.
                    buff.Unit.LifeComponent.DoCure(healValue, buffData.FromUnit, "None", skillKind: buffData.GetSkillKind(), sourceBuffData: buffData);
                }
            }
        }

        /// <summary>
        /// Behaves in two ways depending on TriggerType. Dead gives the dying unit's
        /// ElectricReturnValue to the strongest MagicHero ally through the child buff. The other
        /// triggers keep the EnergyK ability in step with the stack count on add and subtract
        /// OnceCount on removal.
        /// </summary>
        private void ElectricReturn(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return;
            }

            if (buffData.TriggerType == MethodTriggerType.Dead)
            {
                if (!isAdd)
                {
                    return;
                }

                // 看看有没有娃娃，找到电力最强的娃娃进行充能
                LongArray units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.BattleCamp, SkillSite.MagicHero, buffData.Unit, false);
                // The ally list is a pooled LongArray. It is disposed below whether or not an ally
                // was found.
                if (units.Length > 0)
                {
                    // The strongest ally is chosen by skill attack among the MagicHero units
                    // returned for the dying unit's camp.
                    long targetUnitId = buffData.BattleField.BattleUnit.GetStrongestUnit(units, buffData, AtkType.Skill);
                    SubUnit targetUnit = buffData.BattleField.GetUnit(targetUnitId, true);
                    int addValue = buffData.Unit.UnitData.ElectricReturnValue;
                    if (targetUnit != null && addValue > 0)
                    {
                        // 配置传入的是对击杀者赋予的电力值
                        buffData.SonBuffData.OnceCount = addValue;
                        buffData.SonBuffData.Value = addValue;
                        buffData.SonBuffData.DamagePercent = buffData.DamagePercent;
                        buffData.SonBuffData.Other = buffData.Other;
                        Fix64 accumulateCount = buffData.Other.QueryFix64("AccumulateCount");
                        int lastMaxValue = accumulateCount.int_value;
                        lastMaxValue = buffData.Value.int_value;
                        // If this one gift alone reaches the Value threshold while LastIntValue
                        // was below it, the receiver gets an AtkPercent bonus of DamagePercent
                        // under group id 101L.
                        if (lastMaxValue > 0 && buffData.LastIntValue < lastMaxValue && addValue >= lastMaxValue)
                        {
                            GlobalAttrHelper.Instance.Invoke(targetUnit.BattleData, "AtkPercent", buffData.DamagePercent, 101L);
                            if (GlobalConstant.PrintBattleLog)
                            {
                                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(targetUnit.UnitId)}电力达到累计值 [{addValue}|{lastMaxValue}] : 攻击增加{buffData.DamagePercent}%", buffData.Unit.IsEnemy);
                            }
                        }

                        // The dying unit is recorded as the child buff's source.
                        AddBuff(buffData.SonBuffData, targetUnit, buffData.Unit, false);
                        if (GlobalConstant.PrintBattleLog)
                        {
                            buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(targetUnit.UnitId)}得到电力分配 : 增加{addValue}, 娃娃总电力值|{addValue}", buffData.Unit.IsEnemy);
                        }
                    }
                }
                units.Dispose();
                return;
            }

            bool isActive = buffData.TriggerType == MethodTriggerType.Active;

            if (isAdd)
            {
                // On add, the energy level comes from the stack count. A positive DamagePercent
                // works as a divisor, so 7 stacks with DamagePercent 2 give 3.
                int refCount = buffData.RefCounter.RefCount;
                if (buffData.DamagePercent > 0)
                {
                    Fix64 realCount = refCount / buffData.DamagePercent;
                    refCount = realCount.int_value;
                }

                // A positive MaxCount caps the level. For example, a level of 9 with MaxCount 5
                // becomes 5.
                int maxCount = buffData.MaxCount;
                if (maxCount > 0 && refCount > maxCount)
                {
                    refCount = maxCount;
                }

                // Only increases are applied, and only the difference is added. For example,
                // LastIntValue 2 and a new level of 3 add 1 EnergyK, and LastIntValue then tracks
                // the total granted.
                if (buffData.LastIntValue >= refCount)
                {
                    return;
                }

                buffData.Unit.UnitData.Ability.AddAbility(AbilityTag.EnergyK, refCount - buffData.LastIntValue);
                buffData.LastIntValue = refCount;
            }
            else
            {
                if (buffData.LastIntValue > 0)
                {
                    // Removal subtracts OnceCount, the amount that was handed over, rather than
                    // LastIntValue.
                    buffData.Unit.UnitData.Ability.SubAbility(AbilityTag.EnergyK, buffData.OnceCount);
                    if (isActive)
                    {
                        int lastMaxValue = buffData.Value.int_value;
                        // For Active triggers whose released amount reached the Value threshold,
                        // the AtkPercent bonus from group 101L is reversed with a negative
                        // DamagePercent.
                        if (lastMaxValue > 0 && buffData.OnceCount >= lastMaxValue)
                        {
                            GlobalAttrHelper.Instance.Invoke(buffData.Unit.BattleData, "AtkPercent", -buffData.DamagePercent, 101L);
                            if (GlobalConstant.PrintBattleLog)
                            {
                                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}电力释放 : 电力值-{buffData.OnceCount}，攻击加成-{buffData.DamagePercent}%", buffData.Unit.IsEnemy);
                            }
                        }
                        else
                        {
                            if (GlobalConstant.PrintBattleLog)
                            {
                                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}电力释放 : 电力值-{buffData.OnceCount}", buffData.Unit.IsEnemy);
                            }
                        }
                    }
                }
            }
        }

        // 全体DOT控制值下降
        private void DecControlValue(BuffData buffData, bool isAdd)
        {
            // Each tick lowers the unit's ControlValue in BattleData by OnceCount. A value that is
            // already at zero or below is left alone, so the message below is published only when
            // the value crosses to zero.
            if (buffData.Unit == null || buffData.Unit.IsDie || !isAdd)
            {
                return;
            }

            int controlValue = buffData.Unit.BattleData.QueryInt("ControlValue");
            if (controlValue <= 0)
            {
                return;
            }

            controlValue -= buffData.OnceCount;
            // The bar shows the value as a fraction of 100. For example, 80 - 15 = 65 shows as
            // 0.65.
            float progress = controlValue / 100f;
            buffData.Unit.BattleData.SetOther("ControlValue",controlValue);
            buffData.Unit.BarComponent.RefreshOther(progress);
            if (controlValue <= 0)
            {
                buffData.BattleField.MsgManager.Publish("RefreshControlValue",buffData.Unit.Id);
            }
        }

        // 重复普攻
        private void RepeatAttack(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie || !isAdd)
            {
                return;
            }

            // Adds Value to the ExtAtkCount counter in BattleData. Repeated triggers accumulate
            // rather than overwrite.
            buffData.Unit.BattleData.AddOther("ExtAtkCount",buffData.Value.int_value);
            if (GlobalConstant.PrintBattleLog)
            {
                buffData.BattleField.BattleInfo.AddLog($"触发重复攻击 : [{buffData.Prob}%], +{buffData.Value.int_value}次", buffData.Unit.IsEnemy);
            }
        }

        // 普攻加成Buff
        private void AttackBonusBuff(BuffData buffData, bool isAdd)
        {
            // Each trigger hits TargetUnit for Value percent of the source's damage, using the
            // configured DamageCalType. It then heals the owner by DamagePercent of that damage,
            // and ends the buff once its stack count reaches MaxCount.
            if (buffData.Unit == null || buffData.Unit.IsDie || !isAdd)
                return;
            
            SubUnit target = buffData.TargetUnit;
            if (target == null || target.IsDie)
                return;
            
            var battleField = buffData.BattleField;

            // The stack count is read before the hit, so the log and the MaxCount check use the
            // count of this trigger.
            var refCount = buffData.RefCounter.RefCount;
            var unitId = buffData.FromUnit.UnitId;
            
            var calType = buffData.Other.QueryInt("DamageCalType");
            var damage = buffData.FromUnit.GetDamage(target.Id, buffData.Value / 100, false, calType: calType); 
                
            target.Damage(damage, false, buffData.FromUnit.Id, sourceBuff: buffData);

            // The damage call can leave this buff disposed. In that case healing, logging and the
            // stack check are skipped.
            if (buffData.IsDisposed)
                return;

            int healValue = 0;
            if (buffData.DamagePercent > 0)
            {
                // The multiplication happens before the integer division. For example, damage 900
                // with DamagePercent 20 heals 900 * 20 / 100 = 180.
                healValue = damage * buffData.DamagePercent.int_value / 100;
                buffData.Unit?.LifeComponent?.DoCure(healValue, buffData.FromUnit, "None", skillKind:buffData.GetSkillKind(),sourceBuffData:buffData);
            }

            if (GlobalConstant.PrintBattleLog)
            {
                battleField.BattleInfo.AddLog($"{(buffData.MaxCount > 0 ? $"{refCount}次" : "")}普攻附带[{UnitHelper.Instance.GetUnitTopName(unitId)}]" +
                                              $"{buffData.Value}%攻击的伤害:{damage}，回复{healValue}");
            }

            // A MaxCount of 0 means unlimited triggers. Otherwise the buff ends on the trigger
            // that brings the stack count to MaxCount.
            if (buffData.MaxCount > 0 && refCount >= buffData.MaxCount)
            {
                buffData.Dispose();
            }
        }

        // 鲜血蔷薇
        private void BloodyRose(BuffData buffData, bool isAdd)
        {
            // Stores the incoming Damage in LastFixValue up to a cap of DamageLimit percent of the
            // owner's Attack. When the cap is reached, it heals Value percent of the cap, applies
            // the child buff to the owner and disposes itself. For example, Attack 1000 and
            // DamageLimit 200 give a cap of 2000, and Value 50 then heals 1000. Removal does
            // nothing.
            if (buffData.Unit == null)
            {
                return;
            }

            if (isAdd)
            {
                if (buffData.Unit.IsDie)
                {
                    return;
                }

                Fix64 damage = buffData.LastFixValue;
                damage += buffData.Damage;
                Fix64 damageLimit = (buffData.Other.QueryFix64("DamageLimit") / 100) * buffData.Unit.UnitData.Attack;
                if (damage >= damageLimit)
                {
                    damage = damageLimit;
                    int healValue = (damageLimit * buffData.Value / 100).int_value;
                    buffData.Unit.LifeComponent?.DoCure(healValue, buffData.FromUnit, "None", skillKind:buffData.GetSkillKind(),sourceBuffData:buffData);
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{buffData.RefCounter.RefCount}鲜血蔷薇: 回复|{healValue}，存储上限|{damageLimit}");
                    }

                    if (buffData.SonBuffData != null)
                    {
                        BuffHelper.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit, false);
                    }
                }

                // The total is stored after clamping, so damage beyond the cap is dropped rather
                // than carried over.
                buffData.LastFixValue = damage;
                if (damage >= damageLimit)
                {
                    buffData.Dispose();
                }
            }
        }

        // 锁定普攻目标
        private void LockAtkTarget(BuffData buffData, bool isAdd)
        {
            // LastLongValue remembers the id of the locked target. An add with no previous target,
            // or with the same target, keeps the existing child buff. Any other call removes the
            // child buff from the previous target if that unit is alive. The child buff is then
            // applied to the current target if CheckNeedBuff allows it.
            if (buffData.SonBuffData == null)
            {
                return;
            }

            // An id of 0 stands for no current target.
            long curTarget = buffData.TargetUnit?.Id ?? 0;
            long lastTarget = buffData.LastLongValue;
            if (isAdd && (lastTarget <= 0 || lastTarget == curTarget))
            {
                // 加buff的情况，如果是刷新目标，不需要任何操作
            }
            else
            {
                // 不同目标，移除前一个目标的状态
                SubUnit lastUnit = buffData.BattleField.BattleUnit.Get(lastTarget);
                if (lastUnit != null && !lastUnit.IsDie)
                {
                    lastUnit.BuffComponent?.RemoveBuff(buffData.SonBuffData.Id);
                }
            }

            // The new target is recorded before the CheckNeedBuff check, so a later target change
            // is detected even when no child buff was applied this time.
            buffData.LastLongValue = curTarget;
            // 此时只是锁定了目标，还没有触发buff
            if (!CheckNeedBuff(buffData, buffData.TargetUnit))
            {
                return;
            }

            AddBuff(buffData.SonBuffData, buffData.TargetUnit, buffData.Unit, false);
        }
        
        private void RemoveBuff(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie || !isAdd)
            {
                return;
            }

            // The id of the buff to remove comes from "SonId" in Other. A value of 0 or below
            // removes nothing.
            int buffId = buffData.Other.QueryFix64("SonId").int_value;
            if (buffId > 0)
            {
                buffData.Unit.BuffComponent.RemoveBuff(buffId);
            }
        }

        /// <summary>
        /// Returns Value times the number of units on the owner's real camp that GetUnitBySkillSite
        /// returns for AllSameUnit. The result is capped by "LowHpLine" when that is positive.
        /// </summary>
        private Fix64 GetEachUnitFeatureValue(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return Fix64.zero;
            }
            
            // 最大场上Buff加成效果
            LongArray friends = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp, SkillSite.AllSameUnit, buffData.Unit, false);
            if (friends == null)
            {
                return Fix64.zero;
            }

            Fix64 ratio = buffData.Other.QueryFix64("LowHpLine");  
            
            int count = friends.Count;
            // When the buff is removed while the owner is still alive, one is taken off the count.
            // For example, Value 5 with 4 units gives 15 on removal instead of 20, and a cap of 12
            // would lower that to 12.
            if (!isAdd && !buffData.Unit.IsDie)
            {
                count--;
            }
                    
            Fix64 value = buffData.Value * count;
            // 限制效果
            if (ratio > Fix64.zero && value > ratio)
            {
                value = ratio;
            }

            // The pooled array is released before returning. The early null return has nothing to
            // release.
            friends.Dispose();
            return value;
        }

        /// <summary>
        /// The bonus for one buff lives in its own attribute group, keyed by attribType. When the
        /// value changes, the whole group is cleared and the new value is applied once, so old
        /// values never stack. A zero value leaves the group empty.
        /// </summary>
        private void RefreshTeamFeature(BattleData bData, string featureKey, Fix64 value, long attribType)
        {
            Fix64 originValue = bData.Groups.GetGroupValue(attribType, featureKey).Value;
            if (originValue == value)
            {
                // 没有变化
                return;
            }

            bData.Groups.Clear(attribType);
            if (value != Fix64.zero)
            {
                GlobalAttrHelper.Instance.Invoke(bData, featureKey, value, attribType);
            }
        }
        
        /// <summary>
        /// Applies the computed bonus to the owner's team BattleData. The group is keyed by this
        /// buff's Id, so each buff instance owns a separate group.
        /// </summary>
        private void EachUnitTeamFeature(BuffData buffData, bool isAdd)
        {
            TeamData teamData = buffData.Unit?.TeamData;
            if (teamData == null)
            {
                return;
            }

            string featureKey = buffData.Other.QueryString("CustomFeature");
            if (string.IsNullOrEmpty(featureKey))
            {
                Log.Error($"Buff配置了空的属性值: {buffData.Config.Id}");
                return;
            }

            Fix64 newValue = GetEachUnitFeatureValue(buffData, isAdd);
            BattleData bData = teamData.BattleData;
            RefreshTeamFeature(bData, featureKey, newValue, buffData.Id);
        }
        
        /// <summary>
        /// Applies the same bonus to each enemy team of the owner. The value is still counted from
        /// the owner's own camp, and an empty CustomFeature key stops the loop with an error.
        /// </summary>
        private void EachUnitETeamFeature(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return;
            }

            List<TeamData> enemys = buffData.BattleField?.GetCampTeams(buffData.Unit.EnemyCamp);
            if (enemys == null)
            {
                return;
            }

            for (var i = 0; i < enemys.Count; i++)
            {
                var eTeamData = enemys[i];
                if (eTeamData == null)
                {
                    continue;
                }
                
                string featureKey = buffData.Other.QueryString("CustomFeature");
                if (string.IsNullOrEmpty(featureKey))
                {
                    Log.Error($"Buff配置了空的属性值: {buffData.Config.Id}");
                    return;
                }
                
                Fix64 newValue = GetEachUnitFeatureValue(buffData, isAdd);
                BattleData bData = eTeamData.BattleData;
                RefreshTeamFeature(bData, featureKey, newValue, buffData.Id);
            }
        }

        /// <summary>
        /// On add, heals the unit from GetTarget by Value percent of TargetUnit.LastDamage. For
        /// example, Value 30 and LastDamage 2000 give 600. The logged actual heal is the amount
        /// DoCure returns.
        /// </summary>
        public void DamageCure(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie || buffData.TargetUnit == null)
            {
                return;
            }

            if (isAdd)
            {
                SubUnit target = GetTarget(buffData);
                if (target == null || target.LifeComponent == null)
                {
                    return;
                }
                int original = buffData.TargetUnit.LastDamage;
                int healValue = (buffData.Value / 100 * original).int_value;
                int cureValue = target.LifeComponent.DoCure(healValue, buffData.Unit, "None", skillKind:buffData.GetSkillKind(),sourceBuffData:buffData);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}-{UnitHelper.Instance.GetUnitFullName(target.UnitId)}] 造成伤害比例回血 : {healValue} = {original} * {(buffData.Value / 100).Format(4, false)}, 实际回血{cureValue}", target.IsEnemy);
                }
            }
        }

        /// <summary>
        /// On add, heals the owner by Value percent of its own Attack. For example, Value 10 and
        /// Attack 3000 heal 300.
        /// </summary>
        private void TrialSkillReleaseCure(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }

            if (isAdd)
            {
                int healValue = (buffData.Value / 100 * buffData.Unit.UnitData.Attack).int_value;
                int cureValue = buffData.Unit.LifeComponent.DoCure(healValue, buffData.Unit, "None", skillKind:buffData.GetSkillKind(),sourceBuffData:buffData);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}-{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 治愈水晶 : {buffData.Unit.UnitData.Attack}  * {(buffData.Value / 100).Format(4, false)}, 实际回血{cureValue}", buffData.Unit.IsEnemy);
                }
            }
        }
        
        /// <summary>
        /// Acts only when the owner is already dead. It looks up a TrialRemainsConfig by Value and
        /// applies that config's first attribute and value to the team's BattleData under group id
        /// 35L.
        /// </summary>
        private void TrialHeroDie(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit != null && buffData.Unit.IsDie && isAdd)
            {
                TrialRemainsConfig trialRemainsConfig = TrialRemainsConfigCategory.Instance.Get(buffData.Value.int_value);
                if (trialRemainsConfig != null)
                {
                    // 只改值，不记录buff
                    GlobalAttrHelper.Instance.Invoke(buffData.Unit.TeamData.BattleData, trialRemainsConfig.Attr[0], trialRemainsConfig.AttrValue[0], 35L);
                }
            }
        }

        /// <summary>
        /// On add, finds the living hero on the owner's team with the lowest current HP. It then
        /// builds a shield buff for that hero from the TrialRemainsConfig chosen by Value:
        /// AttrValue[2] is the buff config, AttrValue[0] the percent, and AttrValue[1] the
        /// duration.
        /// </summary>
        private void TrialMinHpShield(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }

            if (isAdd)
            {
                // 血量最低护盾逻辑
                long curHp = 0;
                long minIndex = 0;
                foreach ((int _, long index) in buffData.Unit.TeamData.Slots)
                {
                    SubUnit subUnit = buffData.Unit.TeamData.GetSubUnit(index);
                    if (subUnit == null || !subUnit.UnitData.IsHero || subUnit.IsDie)
                    {
                        continue;
                    }

                    // A curHp of 0 means no hero has been found yet, so the first living hero is
                    // always taken and later heroes replace it only with strictly lower HP.
                    if (subUnit.LifeComponent.CurHp < curHp || curHp == 0)
                    {
                        curHp = subUnit.LifeComponent.CurHp;
                        minIndex = index;
                    }
                }

                SubUnit target = buffData.Unit.TeamData.GetSubUnit(minIndex);
                if (target != null)
                {
                    TrialRemainsConfig trialRemainsConfig = TrialRemainsConfigCategory.Instance.Get(buffData.Value.int_value);
                    // 创建buff状态
                    UnitBuffConfig shieldConfig = UnitBuffConfigCategory.Instance.Get(trialRemainsConfig.AttrValue[2]);
                    BuffData sBuff = BuffData.Create(shieldConfig, this);
                    sBuff.SetUnit(target, buffData.Unit);
                    sBuff.Value = trialRemainsConfig.AttrValue[0];
                    sBuff.LastTime = trialRemainsConfig.AttrValue[1];
                    
                    Fix64 percent = sBuff.Value / 100;
                    // The shield is Value percent of the target's Attack. For example, Attack 1500
                    // at 20 gives 300. It is applied after the buff is attached to the target.
                    int shieldValue = (target.UnitData.Attack * percent).int_value;
                    target.BuffComponent.AddBuff(sBuff);
                    UpdateShield(sBuff, true, shieldValue);
                }
            }
        }

        // 弹性伤害
        public void ResilientDamage(BuffData buffData, bool isAdd)
        {
            // On add, hits the target for Value percent of the buff's Damage, truncated to int.
            // For example, Damage 5000 at Value 40 gives 2000.
            if (!isAdd)
            {
                return;
            }

            SubUnit target = GetTarget(buffData);
            if (target == null || target.IsDie || buffData.FromUnit == null)
            {
                return;
            }

            int damage = (buffData.Damage * buffData.Value / 100f).int_value;
            Fix64 damageLimit = buffData.Other.QueryFix64("DamageLimit");
            // A positive DamageLimit caps the hit at that percent of the source's BaseAttack. For
            // example, 150 with BaseAttack 1000 caps the 2000 hit to 1500.
            if (damageLimit > Fix64.zero)
            {
                damageLimit = damageLimit / 100 * buffData.FromUnit.UnitData.BaseAttack;
                if (damageLimit < damage)
                {
                    damage = damageLimit.int_value;
                }
            }

            target.Damage(damage, false, buffData.FromUnit.Id, sourceBuff: buffData);
        }

        // 释放携带次buff#次数
        public void ReleaseBuffCount(BuffData buffData, bool isAdd)
        {
            // On add, fires the owner's buff whose id is stored as "SonId" one time, passing
            // refreshCount false. Nothing happens if the owner lacks that buff.
            if (!isAdd)
            {
                return;
            }

            long buffId = buffData.Other.QueryLong("SonId");
            BuffData sonBuff = buffData.Unit?.BuffComponent?.GetBuff(buffId);
            if (sonBuff != null)
            {
                buffData.Unit?.BuffComponent?.InvokeOnceBuff(sonBuff, refreshCount:false);
            }
        }
        
        public void ShowEffect(BuffData buffData, bool isAdd)
        {
        }

        /// <summary>
        /// Fires only on the trigger where the stack count equals Value exactly. The child buff
        /// then takes DamagePercent as its Value and its config Id as its Id, and is applied to the
        /// owner.
        /// </summary>
        private void SkiilAfterUpAtk(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }

            if (buffData.RefCounter.RefCount == buffData.Value)
            {
                BuffData sonBuff = buffData.SonBuffData;
                if (sonBuff != null)
                {
                    sonBuff.Value = buffData.DamagePercent;
                    sonBuff.Id = sonBuff.Config.Id;
                    BuffHelper.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit, false);
                }
            }
        }
        /// <summary>
        /// This has the same stack check and child buff setup as the attack version. Only which
        /// child buff is configured differs.
        /// </summary>
        private void SkiilAfterUpHp(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }

            if (buffData.RefCounter.RefCount == buffData.Value)
            {
                BuffData sonBuff = buffData.SonBuffData;
                if (sonBuff != null)
                {
                    sonBuff.Value = buffData.DamagePercent;
                    sonBuff.Id = sonBuff.Config.Id;
                    BuffHelper.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit, false);
                }
            }
        }

        /// <summary>
        /// Counts living units that match the unit id in Value or the ids in "UnitList". A
        /// DamagePercent of 0 counts both camps, a positive one counts the enemy camp, and a
        /// negative one counts the owner's camp. The count is turned into child buff layers, and a
        /// "UnitAlive" subscription recounts on each event.
        /// </summary>
        private void UnitAliveNumBuff(BuffData buffData, bool isAdd)
        {
            if (!isAdd || buffData.Unit == null)
            {
                return;
            }

            SubUnit from = buffData.Unit;
            int unitId = buffData.Value.int_value;
            List<int> unitIds = buffData.Other.QueryIntList("UnitList");
            // When Value gives no unit id, a non-empty UnitList is required.
            if (unitId == 0)
            {
                if (unitIds == null || unitIds.Count == 0)
                {
                    Log.Error("UnitAliveNumBuff 没有填写正确的单位");
                    return;
                }
            }

            LongArray array = null;
            string log = string.Empty;
            if (buffData.DamagePercent == 0)
            {
                // 我方场上，统计数量
                array = UnitHelper.Instance.GetAllUnit(BattleCamp.Player, from, containDead: false, unitId, array, unitIds);
                // 敌方场上
                array = UnitHelper.Instance.GetAllUnit(BattleCamp.Enemy, from, containDead: false, unitId, array, unitIds);
                if (GlobalConstant.PrintBattleLog)
                {
                    log += "全场";
                }
            }
            else
            {
                // 根据百分比判断自己或者敌方
                BattleCamp battleCamp = buffData.DamagePercent > 0 ? buffData.Unit.EnemyCamp : buffData.Unit.BattleCamp;
                array = UnitHelper.Instance.GetAllUnit(battleCamp, from, containDead: false, unitId, array, unitIds);
                if (GlobalConstant.PrintBattleLog)
                {
                    log += buffData.DamagePercent > 0 ? "敌方场上" : "己方场上";
                }
            }
            array?.Dispose();

            // The local function captures log, so the first count and every later recount share
            // the same log label.
            void AddBuffStack(int count)
            {
                AddBuffLayer(buffData.Unit, buffData, count, log);
            }

            AddBuffStack(array?.Count ?? 0);

            // The handler ignores its arguments and recounts from scratch, so layers always follow
            // the current number of living matches.
            buffData.Subscribe<long, bool>("UnitAlive", (_, _) =>
            {
                LongArray units = null;
                if (buffData.DamagePercent == 0)
                {
                    // 我方场上，统计数量
                    units = UnitHelper.Instance.GetAllUnit(BattleCamp.Player, buffData.Unit, containDead: false, unitId, units, unitIds);
                    // 敌方场上
                    units = UnitHelper.Instance.GetAllUnit(BattleCamp.Enemy, buffData.Unit, containDead: false, unitId, units, unitIds);
                }
                else
                {
                    // 根据百分比判断自己或者敌方
                    BattleCamp battleCamp = buffData.DamagePercent > 0 ? buffData.Unit.EnemyCamp : buffData.Unit.BattleCamp;
                    units = UnitHelper.Instance.GetAllUnit(battleCamp, buffData.Unit, containDead: false, unitId, units, unitIds);
                }

                AddBuffStack(units?.Count ?? 0);
                units?.Dispose();
            });
        }

        /// <summary>
        /// Changes the child buff's layers on the unit toward the requested layer count. By default
        /// the change is measured from LastIntValue.
        /// </summary>
        private void AddBuffLayer(SubUnit unit, BuffData buffData, int layer, string log = "")
        {
            UnitBuffComponent buffComponent = unit.BuffComponent;
            if (buffComponent == null)
            {
                return;
            }

            int changeValue = layer - buffData.LastIntValue;
            // 添加子buff层数
            int curLayer = 0;
            if (buffComponent.ExistBuff(buffData.SonBuffData.Id))
            {
                BuffData sBuffData = buffComponent.GetBuff(buffData.SonBuffData.Id);
                curLayer = sBuffData.RefCounter.RefCount;
            }

            // For child buffs with MaxCount above 1, the change is measured from the child's
            // current stack count instead. It is divided by OnceCount, rounding up, when OnceCount
            // is above 1. For example, layer 7, current 2 and OnceCount 2 give ceil(5 / 2) = 3.
            if (buffData.SonBuffData.MaxCount > 1)
            {
                changeValue = layer - curLayer;
                if (buffData.SonBuffData.OnceCount > 1)
                {
                    changeValue = Mathf.CeilToInt(changeValue  * 1f / buffData.SonBuffData.OnceCount);
                }
            }
            
            // GetTarget supplies the source for AddBuff. The owner is used when it returns null.
            SubUnit target = GetTarget(buffData) ?? buffData.Unit;
            // Active child buffs that are reusable or one-shot are triggered once per unit of
            // change. The sign of OnceCount marks the direction, positive for gaining layers and
            // negative for losing them.
            if ((buffData.SonBuffData.IsReuse || buffData.SonBuffData.IsOnce) && buffData.SonBuffData.TriggerType == MethodTriggerType.Active)
            {
                // 未达到最大层数，重复调用效果  或者 一次性触发buff 按照数量进行触发
                if (changeValue == 0)
                {
                    return;
                }

                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] {log}，触发次数[{changeValue}|{layer}]", buffData.Unit.IsEnemy);
                }
                
                // 增加层数时，用正数，减少层数用负数
                buffData.SonBuffData.OnceCount = Math.Abs(buffData.SonBuffData.OnceCount) * (changeValue > 0 ? 1 : -1);
                changeValue = Math.Abs(changeValue);
                for (var j = 0; j < changeValue; j++)
                {
                    AddBuff(buffData.SonBuffData, unit, target, false);
                }

                return;
            }

            // Other child buffs are updated by a single AddBuff whose OnceCount is the difference.
            // For example, 3 to 5 adds 2 and 5 to 3 gives -2. Nothing happens when the layer count
            // is unchanged.
            if (layer == curLayer)
            {
                return;
            }
            
            if (GlobalConstant.PrintBattleLog)
            {
                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] {log}，层数[{curLayer}->{layer}]", buffData.Unit.IsEnemy);
            }

            buffData.SonBuffData.OnceCount = layer - curLayer;
            AddBuff(buffData.SonBuffData, unit, target, false);
        }

        /// <summary>
        /// Keeps the list of units linked by one buff from one source in the side's DData. On add,
        /// a unit id is appended once and its 1-based position is stored in LastIntValue. On
        /// removal, that slot is zeroed and the remaining living linked units are counted. If at
        /// most Value (targetNum) remain, the chain ends: the key is dropped and the buff is
        /// removed from every other linked unit.
        /// </summary>
        public void LinkUnit(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.FromUnit == null)
            {
                return;
            }

            bool isEnemy = buffData.FromUnit.IsEnemy;
            DData info = buffData.BattleField.BattleInfo.GetData(isEnemy);
            long buffId = buffData.Id;

            // 阵营，以及buff配置id和入口。一个团队可以有多组相同buff，例如a用技能1给b，a用伤害给c
            string key = $"LinkBuff_{buffData.FromUnit.Id}_{buffId}";
            List<long> keys = info.QueryLongList(key);
            // With no list stored, a removal has nothing to do, and an add creates the list.
            if (keys == null)
            {
                if (!isAdd)
                {
                    return;
                }

                keys = new List<long>();
                info.Set(key, keys);
            }

            bool isSelf = buffData.Unit == buffData.FromUnit;
            long unitId = buffData.Unit.Id;
            int targetNum = buffData.Value.int_value;
            int comboNum = buffData.DamagePercent.int_value;

            if (isAdd)
            {
                if (keys.Contains(unitId))
                {
                    return;
                }

                keys.Add(unitId);
                buffData.LastIntValue = keys.Count;
            }
            else
            {
                if (buffData.LastIntValue > 0)
                {
                    int index = buffData.LastIntValue - 1;
                    // The slot is zeroed only while it still holds this unit, so a stale position
                    // cannot wipe another unit's entry.
                    if (keys.Count > index && keys[index] == unitId)
                    {
                        keys[index] = 0;
                    }

                    buffData.LastIntValue = 0;
                    int validNum = 0;
                    for (int i = 0; i < keys.Count; i++)
                    {
                        if (keys[i] <= 0)
                        {
                            continue;
                        }

                        SubUnit tUnit = buffData.BattleField.GetUnit(keys[i], false);
                        if (tUnit == null || tUnit.IsDie)
                        {
                            continue;
                        }

                        validNum++;
                        // Counting stops once it passes targetNum, because only whether the limit
                        // is exceeded matters. For example, with targetNum 2, finding 3 living
                        // units keeps the chain going.
                        if (validNum > targetNum)
                        {
                            break;
                        }
                    }

                    bool isContinue = validNum <= targetNum;
                    // When comboNum is 0, removing the buff from the source unit itself always
                    // ends the chain.
                    if (comboNum == 0)
                    {
                        // 如果最大，且只需要专属连锁
                        if (isSelf)
                        {
                            isContinue = true;
                        }
                    }

                    if (isContinue)
                    {
                        // 全体剔除掉了，代表已经结束了
                        info.Remove(key);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            if (keys[i] <= 0 || keys[i] == unitId)
                            {
                                continue;
                            }

                            SubUnit tUnit = buffData.BattleField.GetUnit(keys[i], false);
                            tUnit?.BuffComponent?.RemoveBuff(buffId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AddCanSelect on add and ReleaseCanSelect on removal are paired calls on the owner, so
        /// each application must be matched by a removal.
        /// </summary>
        private void OffField(BuffData buffData, bool isAdd)
        {
            SubUnit subUnit = buffData.Unit;
            if (subUnit == null)
            {
                return;
            }

            if (isAdd)
            {
                subUnit.AddCanSelect();
            }
            else
            {
                subUnit.ReleaseCanSelect();
            }
        }

        /// <summary>
        /// The same pair of calls is made on the source unit rather than on the owner, and it is
        /// skipped when there is no source.
        /// </summary>
        private void FromCantSelect(BuffData buffData, bool isAdd)
        {
            // 我方丢了buff给敌方，敌方无法选中我方
            if (buffData.FromUnit == null)
            {
                return;
            }
            
            SubUnit subUnit = buffData.FromUnit;
            if (subUnit == null)
            {
                return;
            }

            if (isAdd)
            {
                subUnit.AddCanSelect();
            }
            else
            {
                subUnit.ReleaseCanSelect();
            }
        }
    }
}
