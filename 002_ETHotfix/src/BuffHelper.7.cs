/*
 * Applies the numeric effects of buffs to a unit: shields, virtual HP, multiplicative-zone buffs
 * and stack-count buffs. It also formats buff fields for text placeholders, sets buff fields by
 * name, and runs hero-awakening buffs found by reflection. Apply and remove calls come in pairs,
 * and the methods keep what this buff last contributed in buffData.LastIntValue or LastFixValue so
 * that removal can undo exactly that amount. Shield amounts are scaled by GetShieldPercent divided
 * by GetShieldDec, and by the unit's FinalShieldEx and FinalShieldDecEx attributes. Awakening
 * handlers are resolved once per buff id and cached in m_MethodDict.
 */
using ETModel;
using System;
using System.Linq;
using System.Reflection;

namespace ETHotfix
{
    [HideInHierarchy]
    public partial class BuffHelper: SingleComponent<BuffHelper>
    {
        /// <summary>
        /// Signature shared by every AwakenBuff_ method, so InvokeAwaken can bind each one to this
        /// instance with Delegate.CreateDelegate.
        /// </summary>
        private delegate void ExecuteAwakenBuff(UnitAwakenHeroConfig config, UnitData unit);

        private delegate void ExecuteTrialBuff(TrialRemainsConfig config, BattleData data);

        /// <summary>
        /// 护盾BUFF按最大护盾比例提升
        /// </summary>
        /// <param name="buffData"></param>
        public void FillShield(BuffData buffData)
        {
            //没有护盾时
            if (buffData.Unit.BuffComponent?.ExistBuff(BuffType.NoShield) == true)
            {
                return; //虚弱态中无法生效
            }
            
            // LastIntValue holds the unscaled target amount; a non-positive target skips scaling,
            // the AddShield trigger and the log.
            int value = buffData.LastIntValue;
            if (value <= 0)
            {
                return;
            }

            Fix64 totalPercent = SingleComponent<BuffHelper>.Instance.GetShieldPercent(buffData);
            Fix64 totalDec = SingleComponent<BuffHelper>.Instance.GetShieldDec(buffData);

            Fix64 buffValue = buffData.Unit.UnitAttr.Get("FinalShieldEx");
            Fix64 buffDecValue = buffData.Unit.UnitAttr.Get("FinalShieldDecEx");
            Fix64 allBuff = Fix64.one + buffValue - buffDecValue;

            // Example: target 1000, percent/dec ratio 1.2, FinalShieldEx 0.1, FinalShieldDecEx
            // 0.05 gives allBuff 1.05 and 1000 × 1.2 × 1.05 = 1260, converted back through
            // int_value.
            value = (value * (totalPercent / totalDec) * allBuff).int_value;

            // The shield is filled toward the scaled target under this buff's id, and the returned
            // amount actually added is what gets counted; the log shows both numbers.
            int realGet = buffData.Unit.UnitData.Shield.FillTargetShield(buffData.Id, value);
            //伤害统计
            buffData.Unit.DamageCount(buffData.FromUnit, realGet, 2, buffData.GetSkillKind(), null, -1, buffData, "Shield");
            // AddShield triggers fire only after the shield is already in place.
            buffData.Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.AddShield);

            if (GlobalConstant.PrintBattleLog && value != 0)
            {
                buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitData.UnitId)}]补充[{buffData.Config.BuffType}]护盾目标值:[{ value}]，实际补充{ realGet}", buffData.Unit.IsEnemy);
            }
        }

        /// <summary>
        /// 更新护盾值
        /// </summary>
        public void UpdateShield(BuffData buffData, bool isAdd, int shieldValue)
        {
            // The add path stops early when the unit has NoShield or OffField, or when the amount
            // is not positive.
            if (isAdd)
            {
                if (buffData.Unit.BuffComponent?.ExistBuff(BuffType.NoShield) == true)
                {
                    return; //虚弱态中无法生效
                }

                //移除或没有替死状态时不生效
                if (buffData.Unit.BuffComponent?.ExistBuff(BuffType.OffField) == true)
                {
                    return;
                }

                if (shieldValue <= 0)
                {
                    return;
                }

                // The raw, unscaled amount is accumulated before scaling.
                buffData.LastIntValue += shieldValue;

                Fix64 totalPercent = SingleComponent<BuffHelper>.Instance.GetShieldPercent(buffData);
                Fix64 totalDec = SingleComponent<BuffHelper>.Instance.GetShieldDec(buffData);

                Fix64 buffValue = buffData.Unit.UnitAttr.Get("FinalShieldEx");
                Fix64 buffDecValue = buffData.Unit.UnitAttr.Get("FinalShieldDecEx");
                Fix64 allBuff = Fix64.one + buffValue - buffDecValue;

                // Scaled the same way as in FillShield, so both paths give equal shields for equal
                // input.
                shieldValue = (shieldValue * (totalPercent / totalDec) * allBuff).int_value;

                buffData.Unit.UnitData.Shield.UpdateShields(buffData.Id,shieldValue);

                //伤害统计
                buffData.Unit.DamageCount(buffData.FromUnit, shieldValue, 2, buffData.GetSkillKind(), null, -1, buffData, "Shield");
                buffData.Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.AddShield);
            }
            else
            {
                // Removal takes off the whole shield stored under this buff id; the returned
                // amount is negated so the log shows a loss, and LastIntValue is then reset.
                shieldValue = -buffData.Unit.UnitData.Shield.RemoveShield(buffData.Id);

                buffData.LastIntValue = 0;

                // Only shields whose source unit has the Guardian job raise GuardianShieldRemove,
                // passing the source id and then the holder id.
                if(buffData.FromUnit!=null && buffData.FromUnit.RefData.UnitJob == UnitJob.Guardian)
                {
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(buffData.BattleField, buffData.FromUnit.Id, buffData.Unit.Id, MethodTriggerType.GuardianShieldRemove);
                }
            }

            if (GlobalConstant.PrintBattleLog && shieldValue != 0)
            {
                buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitData.UnitId)}]护盾变化[{buffData.Config.BuffType}]:[{ shieldValue}]", buffData.Unit.IsEnemy);
            }
        }

        /// <summary>
        /// 更新虚血值
        /// </summary>
        public void UpdateVirtualHp(BuffData buffData, bool isAdd, int hpValue = 0)
        {
            // Adding accumulates the delta; removal passes the negated total, so the net change
            // returns to zero. Example: add 300, then 200, gives LastIntValue 500, and removal
            // sends -500.
            if (isAdd)
            {
                buffData.LastIntValue += hpValue;
            }
            else
            {
                hpValue = -buffData.LastIntValue;
                buffData.LastIntValue = 0;
            }

            buffData.Unit.UnitData.BattleData.UpdateVirtualHp(buffData.Id,hpValue);

            if (GlobalConstant.PrintBattleLog && hpValue != 0)
            {
                buffData.BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitData.UnitId)}]虚血变化[{buffData.Config.BuffType}]:[{hpValue}]", buffData.Unit.IsEnemy);
            }
        }

        /// <summary>
        /// 影响乘区的BUFF
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        public void MultiBuff(BuffData buffData, bool isAdd)
        {
            // A missing or dead unit, or a non-positive Value, leaves the stored multipliers
            // untouched.
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return; //虚弱态中或者死亡无法生效
            }

            if (buffData.Value <= 0)
            {
                return;
            }

            // Each buff type has a mirrored entry at the negated id, which holds the
            // opposite-direction multiplier.
            int buffType = (int)buffData.Config.BuffType;
            int enemyBuffType = -buffType;
            bool isUp = buffData.MultiUpValue;

            // A reused buff scales by its reference count, otherwise by OnceCount.
            int buffCount = buffData.IsReuse ? buffData.RefCounter.RefCount : buffData.OnceCount; //如果正在升层
            Fix64 nowValue = buffData.Unit.UnitData.GetBuffValue(buffType);
            // Example: Value 20 with 3 stacks gives 1 + 0.6 = 1.6 for a rise, or 1 - 0.6 = 0.4 for
            // a drop. A drop is floored at 0.0001 so the factor stays positive and can later be
            // divided out.
            Fix64 buffValue = Fix64.Max(Fix64.one, 1 + (buffData.Value/100f) * buffCount);
            if (!isUp)
            {
                buffValue = Fix64.Max(Fix64.New(0.0001f), 1 - (buffData.Value/100f) * buffCount);
            }

            // The mirrored entry is read as an int; when it is 0 or less, no opposite buff is
            // counted.
            int nowEnemyValue = buffData.Unit.UnitData.GetBuffValue(enemyBuffType).int_value;
            if (isAdd)
            {
                // With no opposite buff, the new factor replaces the current value and one is
                // written into the mirrored entry.
                if (nowEnemyValue <= 0)
                {
                    //如果相反的BUFF不存在，则当前最新的就直接作为基数
                    nowValue = buffValue;

                    //没有反向BUFF时确保之前的存在即可
                    buffData.Unit.BattleUnitData.UpdateBuff(enemyBuffType, Fix64.one, false, false);
                }
                else
                {
                    //清除respawn1时清除正反2种类型的所有BUFF
                    if (buffData.LastFixValue > 0)
                    {
                        // A rise stores factor − 1 and a drop stores 1 − factor, so 1 ± nowValue
                        // recovers the combined factor. Dividing by LastFixValue removes this
                        // buff's earlier share. Example: stored 0.6 with last factor 1.6 gives 1.
                        if (isUp)
                        {
                            nowValue = ((1 + nowValue) / buffData.LastFixValue);
                        }
                        else
                        {
                            nowValue = ((1 - nowValue) / buffData.LastFixValue);
                        }
                    }

                    //有时是存在正反类型之前BUFF的
                    nowValue *= buffValue;
                }

                //如果升层的buff在refresh之前
                buffData.LastFixValue = buffValue;
                // Convert back to the stored form. Example: a combined 1.6 rise is stored as 0.6,
                // and a combined 0.4 drop is stored as 0.6.
                if (isUp)
                {
                    nowValue -= 1;
                }
                else
                {
                    nowValue = 1 - nowValue;
                }
            }
            else
            {
                // Removal acts only when this buff recorded a factor, so a second removal leaves
                // the multiplier as it is.
                if (buffData.LastFixValue > 0)
                {
                    // With no opposite entry above 1, the stored value becomes zero instead of
                    // being divided.
                    if (nowEnemyValue <= 1)
                    {
                        //如果相反的BUFF不存在，则当前最新的就直接作为基数
                        nowValue = Fix64.zero;
                    }
                    else
                    {
                        if (isUp)
                        {
                            // This buff's factor is divided out of the combined factor, and the
                            // result is turned back into the stored form.
                            nowValue = ((1 + nowValue) / buffData.LastFixValue);
                            nowValue -= 1;
                        }
                        else
                        {
                            nowValue = ((1 - nowValue) / buffData.LastFixValue);
                            nowValue = 1 - nowValue;
                        }
                    }

                    // LastFixValue is cleared, and Fix64._one is written into the mirrored entry
                    // when that entry was positive.
                    buffData.LastFixValue = Fix64.zero;
                    if (nowEnemyValue > 0)
                    {
                        //有时是存在正反类型之前BUFF的
                        buffData.Unit.BattleUnitData.UpdateBuff(enemyBuffType, Fix64._one, false, false);
                    }
                }
            }

            // The type's own entry is written last, after the mirrored entry has been adjusted.
            buffData.Unit.BattleUnitData.UpdateBuff(buffType, nowValue, true, false);
        }

        /// <summary>
        /// 计数BUFF
        /// </summary>
        public void DoCount(BuffData buffData, bool isAdd, int oldCount)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return; //虚弱态中或者死亡无法生效
            }

            //逻辑整合
            int curCount;
            if (isAdd)
            {
                // Adding applies only the newly gained stacks. Example: from 2 to 5 stacks applies
                // 3 × Value.
                curCount = buffData.RefCounter.RefCount - oldCount;
            }
            else
            {
                //如果是按自定义方案操作的比如按速度比，则无需回调执行
                if (buffData.Other.QueryBoolean("CustomCount", false))
                {
                    return;
                }
                curCount = buffData.GetOnceCount(isAdd);
            }

            // Value is cut to its integer part before it is multiplied by the count.
            buffData.Unit.BattleUnitData?.UpdateBuff((int)buffData.Config.BuffType, buffData.Value.int_value * curCount);
        }

        public void DoUseCount(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return;
            }

            if (isAdd)
            {
                //如果计数比如技能，伤害中已经在使用层数的，使用引用计数BUFF中增加，无需增加的部分
                if (buffData.RefCounter.RefCount > buffData.OnceCount)
                {
                    return;
                }
            }

            int add = isAdd ? 1 : - 1;
            Fix64 value = buffData.Value;
            // When the config has a ValueUB and DamagePercent is positive, Value is scaled by
            // DamagePercent.
            if (buffData.Config.ValueUB > 0 && buffData.DamagePercent>0)
            {
                value = buffData.DamagePercent * value;
            }
            // Each call moves the entry by one step of value/100, e.g. Value 30 gives +0.3 on add
            // and -0.3 on remove.
            buffData.Unit.BattleUnitData?.UpdateBuff((int)buffData.Config.BuffType, value / 100 * add);
        }

        /// <summary>
        /// BUFF参数存在带参数的，参数可能是设置的BUFF 值， 概率和生命周期
        /// 所以需要对MessageFormat进行获取{的处理。
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string GetBuffArgs(BuffData buffData, string args)
        {
            // A null key or a disposed buff yields an empty string, as does any unknown key.
            if (args == null || buffData.IsDisposed)
            {
                return string.Empty;
            }

            // Placeholder names map to buff fields; most are formatted with Format(2).
            switch (args)
            {
                case nameof(BuffData.Area):
                    return buffData.Area.Format(2);
                case nameof(BuffData.Prob):
                    return buffData.Prob.Format(2);
                case "CheckTime":
                    return buffData.Config.CheckTime.Format(2);
                case "DelayTime":
                    return buffData.Config.DelayTime.Format(2);
                case nameof(BuffData.Value):
                    return buffData.Value.Format(2);
                case nameof(BuffData.DamagePercent):
                    return buffData.DamagePercent.Format(2);
                case nameof(BuffData.LastTime):
                    return buffData.LastTime.Format(2);
                // TotalValue is Value multiplied by the current reference count.
                case "TotalValue": //计数目前只用于增减类
                    return (buffData.Value * buffData.RefCounter.RefCount).Format(2);
                case nameof(BuffData.Damage):
                    int damage = buffData.Damage; //<0为治疗
                    return damage.ToString();
                // LastIntTotalValue is Value × LastIntValue, written with ToString rather than
                // Format(2).
                case "LastIntTotalValue":
                    return (buffData.Value * buffData.LastIntValue).ToString();
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// 刷新BUFF属性值
        /// </summary>
        public void RefreshBuffValue(BuffData buffData, string type, Fix64 value)
        {
            // Only these five names are settable; any other name is ignored without error.
            switch (type)
            {
                case nameof(BuffData.Value):
                    buffData.Value = value;
                    break;
                case nameof(BuffData.Prob):
                    buffData.Prob = value;
                    break;
                case nameof(BuffData.Area):
                    buffData.Area = value;
                    break;
                case nameof(BuffData.DamagePercent):
                    buffData.DamagePercent = value;
                    break;
                case nameof(BuffData.LastTime):
                    buffData.LastTime = value;
                    break;
            }
        }

        /// <summary>
        /// 英雄觉醒
        /// 反射的方式调用方法
        /// </summary>
        public void InvokeAwaken(UnitAwakenHeroConfig config, UnitData unit)
        {
            // Lookup, caching and the call itself all happen inside the lock on m_MethodDict.
            lock (m_MethodDict)
            {
                // The first call for a buff id looks up a method named from that id, e.g. 82 gives
                // AwakenBuff_82. A missing method is cached as null, so reflection runs only once
                // per id.
                if (!m_MethodDict.ContainsKey(config.Buff))
                {
                    string name = "AwakenBuff_" + config.Buff.ToString();
                    MethodInfo method = GetType().GetMethod(name, CommonUtil.MethodStaticFlag);
                    if (null != method)
                    {
                        var handler = Delegate.CreateDelegate(typeof(ExecuteAwakenBuff), this, method);

                        m_MethodDict[config.Buff] = handler;
                    }
                    else
                    {
                        m_MethodDict[config.Buff] = null;
                    }
                }

                // An unresolved id logs an error on every call and does nothing else.
                if(m_MethodDict[config.Buff] == null)
                {
                    ETModel.Log.Error($"英雄觉醒自定义Buff[{config.Buff}]没有实现");
                    return;
                }

                ((ExecuteAwakenBuff)m_MethodDict[config.Buff]).Invoke(config, unit);
            }
        }

        void AwakenBuff_82(UnitAwakenHeroConfig config, UnitData unit)
        {
            // Refreshes the unit's buff with config.Buff, then sets a 0.2 delay and takes
            // DamagePercent from BuffValue[0].
            BuffData data = unit.BattleData.Buffs.RefreshAllBuff(config.Buff, false);
            data.DelayTime = 0.2f;
            data.DamagePercent = config.BuffValue[0];
        }

        void AwakenBuff_3123(UnitAwakenHeroConfig config, UnitData unit)
        {
            BuffData buffData = unit.BattleData.Buffs.RefreshAllBuff(config.Buff, false);
            // Value is cast from BuffValue[0] to an int, so any fraction is dropped. DamagePercent
            // needs a second entry in BuffValue.
            buffData.Value = (int)config.BuffValue[0];
            buffData.DamagePercent = config.BuffValue[1];
        }

        void AwakenBuff_3124(UnitAwakenHeroConfig config, UnitData unit)
        {
            BuffData buffData = unit.BattleData.Buffs.RefreshAllBuff(config.Buff, false);
            // Same settings as AwakenBuff_3123, applied to this buff id.
            buffData.Value = (int)config.BuffValue[0];
            buffData.DamagePercent = config.BuffValue[1];
        }
    }
}
