/*
 * Runs battle buff logic as a single shared component. It gives entry points that release or clear
 * a unit's buffs, keeps shared template buffs, adds and removes the mutiny state, and holds many
 * handlers of the form (BuffData, isAdd). Most handlers build up state while isAdd is true and
 * settle it when isAdd is false. That state lives on the BuffData itself, in LastIntValue,
 * LastLongValue, LastFixValue or LastPropertyValue, so each buff instance keeps its own totals.
 * Custom handlers are named by strings in the buff's Other data, resolved on first use and cached.
 * Awake must run before custom lookups, and InitCommonBuff must run before GetShield.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
    [ETModel.HideInHierarchy]
    public partial class BuffHelper:ETModel.SingleComponent<BuffHelper>
    {
        /// <summary>
        /// 束缚的护盾ID规则
        /// </summary>
        public const int FetterShield = 1000000;
        /// <summary>
        /// Shared template created from config 57 by InitCommonBuff. GetShield hands out this same
        /// instance every time.
        /// </summary>
        private BuffData Shield;
        /// <summary>
        /// Template created from config 3113 by InitCommonBuff. It is disposed and set to null by
        /// DiscardCommonBuff.
        /// </summary>
        public BuffData DyingProtect;
        /// <summary>
        /// Template created from config 3100 by InitCommonBuff. It is disposed and set to null by
        /// DiscardCommonBuff.
        /// </summary>
        public BuffData HitSlow;
        private Dictionary<int, Delegate> m_MethodDict;
        /// <summary>
        /// Cache from a custom method name to its delegate. InvokeCustom fills it lazily under a
        /// lock. A name that resolves to null is cached too, so a failed lookup is not repeated.
        /// </summary>
        private Dictionary<string, Delegate> m_CustomMethodDict;
        public void Awake()
        {
            // Sets up the method tables before any buff handler is invoked through them.
            InitMethod();
        }
        public void ReleaseBuff(BaseBattleField battleField, long unitId, long targetUnitId, MethodTriggerType triggerType, int damage = 0, long damageType = 0)
        {
            try
            {
                // A missing unit makes the call a no-op.
                var unit = battleField.GetUnit(unitId, false);
                if (unit != null)
                {
                    // A dead unit processes only the Dead trigger, so death-triggered buffs still
                    // fire while every other trigger is ignored.
                    if (unit.IsDie && triggerType != MethodTriggerType.Dead)
                    {
                        return;
                    }
                    // A target id of 0 means there is no target, and null is passed on.
                    var targetUnit = targetUnitId == 0 ? null : battleField.GetUnit(targetUnitId, false);
                    unit.BuffComponent?.ReleaseBuff(triggerType, targetUnit, damage, damageType);
                }

            }
            catch (Exception e)
            {
                // Any failure while releasing is logged as a warning and not rethrown, so one bad
                // buff does not stop the caller's battle loop.
                ETModel.Log.Warning(e.ToString());
            }
        }
        /// <summary>
        /// 清除指定单位的指定buff
        /// </summary>
        /// <param name="battleField"></param>
        /// <param name="targetId"></param>
        /// <param name="buffs"></param>
        public void ClearBuff(BaseBattleField battleField, long targetId, int[] buffs)
        {
            // Null or empty lists return at once, before any unit lookup.
            if (buffs == null || buffs.Length == 0)
            {
                return;
            }
            var target = battleField.GetUnit(targetId, true);
            if (target!=null)
            {
                for (int i = 0; i < buffs.Length; i++)
                {
                    // Each listed config id is removed independently, so ids the unit does not
                    // carry are simply handed to RemoveBuffByRefId one by one.
                    target.BuffComponent?.RemoveBuffByRefId(buffs[i]);
                }
            }
        }

        /// <summary>
        /// 获取通用的护盾BUFF（ 不设置AIID，设置了也没有用）
        /// </summary>
        /// <returns></returns>
        public BuffData GetShield()
        {
            // Resets the visual fields on the shared instance before returning it, so effect
            // settings a previous caller left on it do not carry over. Callers all get the same
            // object, which must already exist from InitCommonBuff.
            Shield.Effect = string.Empty;
            Shield.EffectPlace = 0;
            return Shield;
        }
        private void InitCommonBuff()
        {
            //护盾
            this.Shield = CreateBuff(57);
            //濒死无敌
            this.DyingProtect = CreateBuff(3113);
            //受击时[弱减速]
            this.HitSlow = CreateBuff(3100);
        }
        /// <summary>
        /// Disposes each template that exists and clears the field, so calling this twice or before
        /// InitCommonBuff does nothing extra.
        /// </summary>
        private void DiscardCommonBuff()
        {
            if (this.Shield != null)
            {
                this.Shield.Dispose();
                this.Shield = null;
            }
            if (this.DyingProtect != null)
            {
                this.DyingProtect.Dispose();
                this.DyingProtect = null;
            }
            if (this.HitSlow != null)
            {
                this.HitSlow.Dispose();
                this.HitSlow = null;
            }
        }
        private BuffData CreateBuff(int id)
        {
            // Gets the config by id, builds a BuffData from it and parents it to this helper, so
            // the templates belong to the helper and not to any unit.
            var config = UnitBuffConfigCategory.Instance.Get(id);
            var buffData = BuffData.Create(config);
            buffData.Parent = this;
            return buffData;
        }

        /// <summary>
        /// 给单位添加叛变状态
        /// </summary>
        /// <param name="target"></param>
        /// <param name="fromUnit"></param>
        public bool AddMutiny(SubUnit target, SubUnit fromUnit)
        {
            if (target?.BuffComponent == null || fromUnit?.BattleField == null)
            {
                return false;
            }
            // A fresh id from the battlefield's generator lets the code find exactly this buff
            // afterwards.
            var buffId = fromUnit.BattleField.IDGenerater.Get();
            ETModel.SingleComponent<BuffHelper>.Instance.AddBuff(341, target, fromUnit, buffId);
            // Success is judged by looking the new id up on the target. If AddBuff declines or
            // replaces the buff, the lookup fails and the method returns false.
            var data = target.BuffComponent?.GetBuff(buffId);
            var hasBuff = data != null;
            return hasBuff;
        }
        /// <summary>
        /// 去掉单位的叛变状态
        /// </summary>
        /// <param name="target"></param>
        public void RemoveMutiny(SubUnit target)
        {
            if (target?.BuffComponent == null)
            {
                return;
            }
            // Removes by buff type, not by instance id, so any mutiny-type buff on the unit goes,
            // whoever applied it.
            target.BuffComponent.RemoveBuffByType(BuffType.Mutiny);
        }

        /// <summary>
        /// Runs the named custom delegate and returns whether it passed. An empty key means nothing
        /// is configured, which counts as passing and returns true.
        /// </summary>
        private bool InvokeCustom(string key,BuffData buffData, bool isAdd)
        {
            if (string.IsNullOrEmpty(key))
            {
                return true;
            }
            Delegate func;
            lock (m_CustomMethodDict)
            {
                // The lookup and the cache write happen under one lock, so concurrent callers
                // resolve a key at most once between them.
                if (!m_CustomMethodDict.TryGetValue(key, out func))
                {
                    func = GetDelegate(key);
                    m_CustomMethodDict[key] = func;
                }
            }
            // A name with no delegate behind it fails the check and returns false.
            if (func == null)
            {
                return false;
            }
            var res = true;
            try
            {
                switch (func)
                {
                    // Plain execute handlers have no result, so res stays true.
                    case ExecuteBuff execute:
                        execute(buffData, isAdd);
                        break;
                    // Only check handlers can return false through their own result. That is what
                    // CustomCheck relies on.
                    case CheckExecuteBuff check:
                        res = check(buffData, isAdd);
                        break;
                    case AsyncExecuteBuff async:
                        // The async handler is started and not awaited. It returns true at once,
                        // whatever the task later does.
                        async(buffData, isAdd).Coroutine();
                        break;
                    default:
                        // Any other delegate type is treated as an error. It is caught below,
                        // logged, and the call returns false.
                        throw new Exception("Delegate is null.");
                }
            }
            catch (Exception e)
            {
                // Errors inside a handler are logged with the key and turned into a false result
                // instead of propagating.
                ETModel.Log.Error($"BuffHelper-[{key}] 执行错误:\n{e}");
                res = false;
            }
            return res;
        }
        private void LastCustom(BuffData buffData, bool isAdd)
        {
            // Forwards to Custom, so a timed trigger runs the same CustomMethod as a direct call.
            Custom(buffData, isAdd);
        }
        /// <summary>
        /// Stack multiplier for per-tick effects. Non-stacking buffs (MaxCount 1 or less) always
        /// count as 1. For stacking buffs the reference count is used, with a floor of 1. For
        /// example, MaxCount 3 with RefCount 0 gives 1, and with RefCount 2 gives 2.
        /// </summary>
        private int GetLastCount(BuffData buffData)
        {
            int count = 1;
            if (buffData.MaxCount > 1)
            {
                count = Math.Max(1, buffData.RefCounter.RefCount);
            }
            return count;
        }

        /// <summary>
        /// Deals periodic damage on each add call and keeps the running total in LastIntValue. On
        /// removal it can turn that total into healing for the caster.
        /// </summary>
        private void LastPercentDamage(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit == null || buffData.Unit.IsDie)
                {
                    return;
                }
                var count = GetLastCount(buffData);
                // Uses the buff's fixed Damage when DamagePercent is set; otherwise uses Value
                // percent of the unit's max HP. For example, Value 5 and MaxHp 2000 give 100, and
                // 2 stacks make it 200.
                var value = buffData.DamagePercent > 0 ? buffData.Damage : (buffData.Value / Fix64.hundred * buffData.Unit.MaxHp).int_value;
                value *= count;
                var limit = buffData.Other.QueryFix64("Upper").int_value;
                var limit2 = buffData.Other.QueryFix64("AccumulateAtkLimit");
                // When no fixed Upper is configured but AccumulateAtkLimit is, the cap is derived
                // from the caster's attack and written back to Upper, so later ticks reuse it
                // instead of recomputing. For example, a limit of 50 and Attack 400 give 200.
                if (limit == 0 && limit2 > Fix64.zero && buffData.FromUnit != null)
                {
                    limit = (limit2 / Fix64.hundred * buffData.FromUnit.UnitData.Attack).int_value;
                    buffData.Other.SetFix64("Upper", (Fix64)limit);
                }
                if (limit > 0)
                {
                    // With an attack-based limit the cap applies to the running total. For
                    // example, LastIntValue 150 with value 100 and limit 200 is cut to 50, and
                    // once the total reaches the cap later ticks deal 0. Otherwise the limit caps
                    // each tick on its own.
                    if (limit2 > Fix64.zero)
                    {
                        if (buffData.LastIntValue + value > limit)
                        {
                            value = limit - buffData.LastIntValue;
                        }
                    }
                    else if (value > limit)
                    {
                        value = limit;
                    }
                }
                var damage = buffData.Unit.DamageEx(value, false, buffData.TargetUnit.Id, 50L, 0, buffData);
                // The damage can dispose the buff, for example by killing the unit. The total is
                // only advanced on a live buff.
                if (!buffData.IsDisposed)
                {
                    buffData.LastIntValue += value;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 受到持续百分比伤害：[{value}|{buffData.Value}%] [上限伤害|{limit}] [累计伤害|{buffData.LastIntValue}]", buffData.Unit.IsEnemy);
                    }
                }
            }
            else
            {
                if (buffData.LastIntValue > 0)
                {
                    // On removal, EndAccumulateDamage2Cure percent of the total damage heals the
                    // caster. For example, 20 and a total of 500 heal 100. Nothing happens if no
                    // damage was dealt.
                    var result = buffData.Other.QueryFix64("EndAccumulateDamage2Cure");
                    if (result > Fix64.zero)
                    {
                        if (buffData.FromUnit?.LifeComponent != null)
                        {
                            var cureValue = (result / Fix64.hundred * buffData.LastIntValue).int_value;
                            buffData.FromUnit.LifeComponent.DoCure(cureValue, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                            if (GlobalConstant.PrintBattleLog)
                            {
                                buffData.BattleField.BattleInfo.AddLog($"{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 受到持续百分比伤害结算治疗：[{cureValue}|{result}%]", buffData.Unit.IsEnemy);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 执行buff上自定义扩展
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        public void Custom(BuffData buffData, bool isAdd)
        {
            // The result is discarded; CustomCheck is the variant that returns it.
            var func = buffData.Other.QueryString("CustomMethod");
            InvokeCustom(func, buffData, isAdd);
        }
        /// <summary>
        /// 检测buff上自定义扩展
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        /// <returns></returns>
        public bool CustomCheck(BuffData buffData, bool isAdd)
        {
            var func = buffData.Other.QueryString("CustomCheckMethod");
            return InvokeCustom(func, buffData, isAdd);
        }

        /// <summary>
        /// On add it stamps the current fixed time. On removal it compares the elapsed time with
        /// LastTime to pick one of two outcomes.
        /// </summary>
        private void EngramSacrifice(BuffData buffData, bool isAdd)
        {
            if (buffData?.BattleField == null || buffData.Unit == null)
            {
                return;
            }
            var battleField = buffData.BattleField;
            var fromUnit = buffData.FromUnit;
            if (isAdd)
            {
                buffData.LastFixValue = battleField.FrameTimer.FixedTime;
            }
            else
            {
                // True when the buff ends before its full duration. For example, added at 10 with
                // LastTime 5 and removed at 12, 2 is less than 5, so the damage is spread to
                // nearby units; removal at 15 or later hits only the bearer.
                var addMarkValue = battleField.FrameTimer.FixedTime - buffData.LastFixValue < buffData.LastTime;
                if (addMarkValue)
                {
                    // Area is how many selectable units are hit, nearest first after SortAI with
                    // UnitAI.Near. Because the count is checked only after a hit, an Area of 0 or
                    // less still hits the first valid unit.
                    var area = buffData.Area.int_value;
                    var units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp, SkillSite.All, buffData.Unit);
                    ETModel.SingleComponent<SkillHelper>.Instance.SortAI(units, UnitAI.Near, SkillSort.None, fromUnit, buffData.Unit.Position);
                    for (int i = 0; i < units.Count; i++)
                    {
                        var unit = battleField.GetUnit(units[i], true);
                        if (unit != null && !unit.CantSelected)
                        {
                            DoEngramSacrificeDamage(buffData, fromUnit, unit);
                            area--;
                            if (area <= 0)
                            {
                                break;
                            }
                        }
                    }
                    // The id list from GetUnitBySkillSite is disposed once the loop has used it.
                    units.Dispose();
                }
                else
                {
                    DoEngramSacrificeDamage(buffData, fromUnit, buffData.Unit);
                }
            }
        }

        /// <summary>
        /// Adds Value percent to the attribute named by FeatureAttrKey through one PropertyValue
        /// per buff. The PropertyValue is registered with UnitAttr only on the first add and just
        /// updated after that, so repeated adds do not register it twice.
        /// </summary>
        private void FeatureAttrBuff(BuffData buffData, bool isAdd)
        {
            if (buffData?.Unit?.UnitData == null)
            {
                return;
            }
            if (isAdd)
            {
                var value = buffData.Value / Fix64.hundred;
                if (buffData.LastPropertyValue == null)
                {
                    buffData.LastPropertyValue = ETModel.PropertyValue.Create(value);
                    var key = buffData.Other.QueryString("FeatureAttrKey");
                    buffData.Unit.UnitAttr.Refresh(key, buffData.LastPropertyValue);
                }
                else
                {
                    buffData.LastPropertyValue.Value = value;
                }
                buffData.Unit.UnitData.SetEffectType(EffectType.AttrUp, true);
            }
            else
            {
                if (buffData.LastPropertyValue != null)
                {
                    // The registered value is set to zero before the reference is dropped, so the
                    // same attribute entry can be registered anew on a later add.
                    buffData.LastPropertyValue.Value = Fix64.zero;
                    buffData.LastPropertyValue = null;
                    buffData.Unit.UnitData.SetEffectType(EffectType.AttrUp, false);
                }
            }
        }

        /// <summary>
        /// Adds up the buff's Damage on each add call. On removal it writes the total into the
        /// unit's BattleData under FeatureAttrKey, unless the total is 0 or the key is empty.
        /// </summary>
        private void AbsorbReboundBuff(BuffData buffData, bool isAdd)
        {
            if (buffData?.Unit?.UnitData == null)
            {
                return;
            }
            var attrKey = buffData.Other.QueryString("FeatureAttrKey");
            if (isAdd)
            {
                var damage = buffData.Damage;
                buffData.LastIntValue += damage;
            }
            else
            {
                if (buffData.LastIntValue > 0)
                {
                    if (string.IsNullOrEmpty(attrKey))
                    {
                        return;
                    }
                    buffData.Unit.BattleData.SetOther(attrKey, buffData.LastIntValue);
                }
            }
        }

        /// <summary>
        /// Adds up Damage into LastIntValue on each add call. On removal it deals DamagePercent
        /// percent of the total back to the unit. For example, a total of 1000 with 30 deals 300.
        /// Both paths stop early when the unit is missing or dead.
        /// </summary>
        private void EndureExtDamage(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            if (isAdd)
            {
                var damage = buffData.Damage;
                buffData.LastIntValue += damage;
            }
            else
            {
                if (buffData.LastIntValue > 0)
                {
                    var damage = (buffData.LastIntValue * buffData.DamagePercent / Fix64.hundred).int_value;
                    buffData.Unit.Damage(damage, false, buffData.FromUnit?.Id ?? 0L, 50L, 0, buffData);
                }
            }
        }

        /// <summary>
        /// Hits the target with damage the caster computes at a percent of attack, showing
        /// CustomEffect at the target first.
        /// </summary>
        private void DoEngramSacrificeDamage(BuffData buffData, SubUnit fromUnit,SubUnit target)
        {
            if (buffData == null || fromUnit == null || target == null || target.IsDie)
            {
                return;
            }
            // Value takes priority over DamagePercent. When both are 0 or less, a default of 500
            // is used, which is passed to GetDamage as the multiplier 5.
            var damagePercent = buffData.Value > 0 ? buffData.Value : buffData.DamagePercent;
            if (damagePercent <= 0)
            {
                damagePercent = 500;
            }
            var customEffect = buffData.Other?.QueryString("CustomEffect");
            EffectFactory.Create(customEffect, target.Position, target.BattleField);
            var rawDamage = fromUnit.GetDamage(target.Id, damagePercent / Fix64.hundred, false, 50, 1);
            var damage = target.Damage(rawDamage, false, fromUnit.Id, 50L, 0, buffData);
            if (GlobalConstant.PrintBattleLog)
            {
                fromUnit.BattleField.BattleInfo.AddLog($"刻印-献祭 [{fromUnit.GetName()}->{target.GetName()}] 无视防御伤害：{damage} = {damagePercent}%攻击", target.IsEnemy);
            }
        }

        /// <summary>
        /// Lowers the bearer's Res by Value percent per stack. It can give part of the reduction to
        /// the caster and undoes everything on removal.
        /// </summary>
        private void SpiritualPower(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit == null || buffData.Unit.IsDie)
                {
                    return;
                }
                // For example, Value 10, RefCount 2 and Res 300 give 60. The PropertyValue always
                // holds minus the full current amount, not the change.
                var num = (buffData.Value / Fix64.hundred * buffData.RefCounter.RefCount * buffData.Unit.UnitData.Res).int_value;
                if (buffData.LastPropertyValue == null)
                {
                    buffData.LastPropertyValue = ETModel.PropertyValue.Create(-num);
                    buffData.Unit.UnitAttr.Refresh("Res", buffData.LastPropertyValue);
                }
                else
                {
                    buffData.LastPropertyValue.Value = -num;
                }
                // num becomes the change since the previous call. For example, with 30 already
                // applied, 60 becomes 30. LastIntValue is 0 only on the first application, which
                // is when the AttrDown flag is turned on.
                num -= buffData.LastIntValue;
                if (buffData.LastIntValue == 0)
                {
                    buffData.Unit.UnitData.SetEffectType(EffectType.AttrDown, true);
                }
                if (buffData.FromUnit != null && !buffData.FromUnit.IsDie && buffData.DamagePercent > 0)
                {
                    // Only the change, scaled by DamagePercent percent, is passed to the caster's
                    // group entry under this buff's id, and only while the caster is alive.
                    buffData.FromUnit.UnitData.Groups.Refresh(buffData.Id, "Res", (num * (buffData.DamagePercent / Fix64.hundred)).int_value);
                    buffData.FromUnit.UnitData.SetEffectType(EffectType.AttrUp, true);
                }
                buffData.LastIntValue += num;
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 受到心灵之力，魔抗下降：[{num}|{buffData.Value}%]， 总下降：{buffData.LastIntValue} {buffData.Unit.UnitData.Res}", buffData.Unit.IsEnemy);
                }
            }
            else if (buffData.LastPropertyValue != null)
            {
                // Removal zeroes the caster's group entry and the bearer's PropertyValue, and
                // resets LastIntValue, so a later add starts the total from zero.
                if (buffData.FromUnit != null && buffData.FromUnit.UnitData != null && buffData.DamagePercent > 0)
                {
                    buffData.FromUnit.UnitData.Groups.SetGroupValue(buffData.Id, "Res", Fix64.zero);
                    buffData.FromUnit.UnitData.SetEffectType(EffectType.AttrUp, false);
                }
                buffData.LastPropertyValue.Value = Fix64.zero;
                buffData.LastPropertyValue = null;
                buffData.Unit.UnitData.SetEffectType(EffectType.AttrDown, false);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 结束心灵之力，魔抗恢复：{buffData.LastIntValue}  {buffData.Unit.UnitData.Res}", buffData.Unit.IsEnemy);
                }
                buffData.LastIntValue = 0;
            }
        }

        /// <summary>
        /// On add only, the unit hits its target for Value percent of the unit's attack. A guard
        /// target is swapped for the team's GetBattleBottom(false) unit when that unit exists.
        /// </summary>
        private void ResilientMagicAtk(BuffData buffData, bool isAdd)
        {
            if(!isAdd||buffData.Unit == null)
            {
                return;
            }
            var damagePercent = buffData.Value / Fix64.hundred;
            if (damagePercent > Fix64.zero)
            {
                var target = buffData.TargetUnit;
                if (target.IsGuard)
                {
                    var newTarget = target.TeamData.GetBattleBottom(false);
                    if (newTarget != null)
                    {
                        target = newTarget;
                    }
                }
                target.Damage((buffData.Unit.UnitData.Attack * damagePercent).int_value, false, buffData.Unit.Id,100L,0, buffData);
            }
        }

        private void ChangeBullet(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.Unit.UnitData == null)
            {
                return;
            }
            var prefabName = buffData.Other.QueryString("CustomBullet");
            if (isAdd)
            {
                buffData.Unit.UnitData.ArrowPrefab = prefabName;
            }
            else
            {
                // On removal the bullet is cleared only if it still matches this buff's prefab, so
                // a prefab set later by another buff is left in place.
                if (prefabName == buffData.Unit.UnitData.ArrowPrefab)
                {
                    buffData.Unit.UnitData.ArrowPrefab = string.Empty;
                }
            }
        }

        /// <summary>
        /// On add, a summoned unit heals its master, found through MasterID, for Value percent of
        /// the buff's Damage. For example, 20 and 500 heal 100. Units with MasterID 0 or a master
        /// that cannot be found do nothing.
        /// </summary>
        private void SummonerLifeSteal(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            if (buffData.Unit == null || buffData.Unit.IsDie || buffData.Unit.UnitData.MasterID == 0)
            {
                return;
            }
            var master = buffData.BattleField.GetUnit(buffData.Unit.UnitData.MasterID, true);
            if (master == null)
            {
                return;
            }
            var stealPercent = buffData.Value / Fix64.hundred;
            var value = (stealPercent * buffData.Damage).int_value;
            if (!master.IsDie)
            {
                // The master's heal is skipped if the master is dead. The self-heal check below
                // still runs.
                master.LifeComponent?.DoCure(value, buffData.Unit, "Steal", false, buffData.GetSkillKind(), -1, buffData);
            }
            var lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            // The summon also heals itself by the same amount when LowHpLine is positive and its
            // HP fraction is at or below LowHpLine divided by 100. For example, 30 means 30% HP or
            // less.
            var isAddCureSelf = lowHpLine > 0 && buffData.Unit.HpPercent <= lowHpLine / Fix64.hundred;
            if (isAddCureSelf)
            {
                buffData.Unit.LifeComponent?.DoCure(value, buffData.Unit, "Steal", false, buffData.GetSkillKind(), -1, buffData);
            }
            if (GlobalConstant.PrintBattleLog)
            {
                buffData.BattleField.BattleInfo.AddLog($"{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)} 给召唤者{(isAddCureSelf?"（包括自己）":"")}回血 [{(stealPercent).ToPercent()}]: [{value}]", buffData.Unit.IsEnemy);
            }
        }

        private void StealSkillCd(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            if (buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            var skillSelf = buffData.Unit.SkillComponent?.MainSkill;
            if (skillSelf == null)
            {
                return;
            }
            // The amount moved is Value percent of the unit's own main skill cooldown. For
            // example, CoolTime 10 and Value 20 move 2. A result of zero or less returns before
            // anything changes.
            var percent = buffData.Value / Fix64.hundred;
            var time = skillSelf.CoolTime * percent;
            if (time <= Fix64.zero)
            {
                return;
            }
            // The unit's own main skill has its PassTime lowered by the amount; the chosen enemy's
            // is raised by the same amount below.
            skillSelf.ResetTime(skillSelf.PassTime - time);
            var temp = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.EnemyCamp, SkillSite.Hero, buffData.Unit);
            SubUnit target = null;
            for (int i = 0; i < temp.Count; i++)
            {
                var unit = buffData.BattleField.GetUnit(temp[i], true);
                if (unit?.UnitData != null && !unit.IsDie)
                {
                    // Picks the living enemy hero with the highest attack. Because the comparison
                    // is strict, the first one found wins a tie.
                    if (target == null || target.UnitData.Attack < unit.UnitData.Attack)
                    {
                        target = unit;
                    }
                }
            }
            temp.Dispose();
            if (target != null)
            {
                var skillTarget = target.SkillComponent?.MainSkill;
                if (skillTarget != null)
                {
                    skillTarget.ResetTime(skillTarget.PassTime + time);
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)} 窃取技能CD {ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)} [{percent.ToPercent()}]: [{time}秒]", target.IsEnemy);
                    }
                }
            }
        }

        /// <summary>
        /// On each add call it adds the target's LastDamage to LastLongValue. On removal the target
        /// is healed for Value percent of that total, converted with MathUtil.Long2Int. The target
        /// comes from GetTarget, and both paths stop when it is missing or dead.
        /// </summary>
        private void AccuDamageCure(BuffData buffData, bool isAdd)
        {
            var target = GetTarget(buffData);
            if (target == null || target.IsDie)
            {
                return;
            }
            if (isAdd)
            {
                buffData.LastLongValue += target.LastDamage;
            }
            else
            {
                if (buffData.LastLongValue > 0)
                {
                    if (target.LifeComponent == null)
                    {
                        return;
                    }
                    var value = (buffData.Value / Fix64.hundred * MathUtil.Long2Int(buffData.LastLongValue)).int_value;
                    var cureValue = target.LifeComponent.DoCure(value, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.FromUnit.UnitId)}-{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}] 累计受到的伤害回血 : {value} = {MathUtil.Long2Int(buffData.LastLongValue)} * {(buffData.Value / Fix64.hundred).Format(4)}, 实际回血{cureValue}", target.IsEnemy);
                    }
                }
            }
        }

        /// <summary>
        /// When the buff ends, it removes from the target the buff whose id is stored in CustomId.
        /// An id of 0 or less is ignored.
        /// </summary>
        private void EndRemoveTargetBuff(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                return;
            }
            var target = GetTarget(buffData);
            if (target == null || target.IsDie)
            {
                return;
            }
            var buffId = buffData.Other.QueryInt("CustomId");
            if (buffId > 0)
            {
                target.BuffComponent?.RemoveBuff(buffId);
            }
        }
        #region 自定义方法

        /// <summary>
        /// 17035宿命联结
        /// </summary>
        private void BalancedLink_17035(BuffData buffData, bool isAdd)
        {
            // Needs the unit, the caster and the target all present, and acts only on add.
            if (buffData.Unit == null || buffData.FromUnit == null || buffData.TargetUnit == null)
            {
                return;
            }
            if (!isAdd)
            {
                return;
            }
            int CustomId = buffData.Other.QueryInt("CustomId");
            bool isEnemy = buffData.FromUnit.IsEnemy;
            var battleInfo = buffData.BattleField.BattleInfo.GetData(isEnemy);
            // The linked unit ids live in the caster side's battle info under a key built from the
            // caster id and CustomId, so each caster and link pairing has its own list.
            string LinkBuffKey = $"{"LinkBuff"}_{buffData.FromUnit.Id}_{CustomId}";
            var toDamage = (Fix64)buffData.Damage;
            if (toDamage <= 0)
            {
                return;
            }
            var forkUnitIds = battleInfo.QueryLongList(LinkBuffKey);
            // A list with fewer than two ids has no other unit to share damage with.
            if (forkUnitIds == null || forkUnitIds.Count <= 1)
            {
                return;
            }
            var battleField = buffData.BattleField;
            var targetId = buffData.Unit.Id;
            var fromId = buffData.FromUnit.Id;
            var debufferOrder = buffData.Value / Fix64.hundred;
            var damagePercent = buffData.DamagePercent / Fix64.hundred;
            // Every other linked unit takes DamagePercent percent of the damage this unit
            // received. For example, 30 and 1000 give 300.
            var damage = (damagePercent * toDamage).int_value;
            for (var index = forkUnitIds.Count - 1; index >= 0; index--)
            {
                var nextTargetUnitId = forkUnitIds[index];
                // The unit that took the original hit and non-positive ids are skipped, so damage
                // is not echoed back to its source.
                if (nextTargetUnitId <= 0 || nextTargetUnitId == targetId)
                {
                    continue;
                }
                var nextUnit = buffData.BattleField.GetUnit(nextTargetUnitId, false);
                if (nextUnit == null || nextUnit.IsDie)
                {
                    continue;
                }
                var num = nextUnit.Damage(damage, false, fromId, 102, 0, buffData);
                var nextHpPercent = nextUnit.HpPercent;
                // After the echoed hit, a linked unit whose HP fraction falls to Value percent or
                // less loses the CustomId buff, which takes it out of the link.
                var overflow = nextHpPercent <= debufferOrder;
                if (overflow)
                {
                    nextUnit.BuffComponent?.RemoveBuff(CustomId);
                }
            }
        }

        /// <summary>
        /// Tracks the attacker that dealt this unit its largest single hit, and on removal applies
        /// the child buff to that attacker.
        /// </summary>
        private void RecordMaxDamageSource(BuffData buffData, bool isAdd)
        {
            //记录最大伤害来源
            if (isAdd)
            {
                //记录最大伤害=》死亡时触发 （*只记录英雄）
                var target = buffData.TargetUnit;
                if (target == null || target.IsDie || target.CantSelected || !target.RefData.IsHero)
                {
                    return;
                }
                var dmg = buffData.Unit.LastDamage;
                // Only a strictly larger LastDamage replaces the record, so the earlier attacker
                // keeps it on a tie. LastIntValue holds the damage and LastLongValue the attacker
                // id.
                if (buffData.LastIntValue >= dmg)
                {
                    return;
                }

                buffData.LastIntValue = dmg;
                buffData.LastLongValue = target.Id;
            }
            else
            {
                if (buffData.LastLongValue > 0)
                {
                    #region 触发死亡添加子Buff
                    // The attacker is looked up again at removal time. If it is no longer found,
                    // the child buff is not applied.
                    var target = buffData.BattleField?.GetUnit(buffData.LastLongValue, false);
                    if (target != null)
                    {
                        ETModel.SingleComponent<BuffHelper>.Instance.AddBuff(buffData.SonBuffData, target, buffData.FromUnit, false);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        ///  40015 契物-禁言法典
        /// </summary>
        private void Throne_40015(BuffData buffData, bool isAdd)
        {
            //第8秒后 自身释放沉默
            if (!isAdd || buffData.Unit == null || buffData.FromUnit == null)
            {
                return;
            }
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"第{buffData.BattleField.FrameTimer.FixedTime}秒：------契物-禁言法典");
            }
            // Deals the buff's Value as direct damage from the caster, then applies the child buff
            // to the same unit, in that order.
            var num = buffData.Unit.Damage(buffData.Value.int_value, false, buffData.FromUnit.Id, 50, 0, buffData);
            ETModel.SingleComponent<BuffHelper>.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.FromUnit, false);
        }

        /// <summary>
        ///  40016 契物-圣光福音
        /// </summary>
        private void Throne_40016(BuffData buffData, bool isAdd)
        {
            //累计受到的治疗量，达到指定阈值，为英雄群体加盾
            if (!isAdd || buffData.TargetUnit?.LifeComponent == null || buffData.Unit?.UnitData == null)
            {
                return;
            }
            if (!(buffData.TargetUnit.IsHero || buffData.TargetUnit.IsArmor))
            {
                return;
            }
            var targetLifeCom = buffData.TargetUnit.LifeComponent;
            if (targetLifeCom.LastCureSkillKind != (int)SkillKind.Cure)
            {
                return; //治疗类
            }
            // The healing just received is added to the running total stored in the unit's
            // BattleData. The key includes the caster id, so each caster keeps a separate total.
            long lastCureHp = targetLifeCom.LastCureHp;
            var battleField = buffData.BattleField;
            var treasureLost = $"{buffData.FromUnit.Id}_Throne_40016";
            lastCureHp += buffData.Unit.UnitData.BattleData.QueryLong(treasureLost);
            buffData.Unit.UnitData.BattleData.SetOther(treasureLost, lastCureHp);
            if (buffData.LastLongValue == 0)
            {
                // The threshold is computed once and cached in LastLongValue: team max HP times
                // Value percent. For example, MaxHp 50000 and Value 10 give 50000 × 1000 / 10000 =
                // 5000.
                buffData.LastLongValue = buffData.Unit.TeamData.MaxHp * (buffData.Value * Fix64.hundred).int_value / 10000L;
            }
            // A threshold of 0 is logged and the call returns, which also keeps the division below
            // from using 0.
            if (buffData.LastLongValue == 0)
            {
                ETModel.Log.Error("获取不到队伍的总血量");
                return;
            }
            var times = lastCureHp / buffData.LastLongValue;
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"第{battleField.FrameTimer.FixedTime}秒：契物-圣光福音  累计治疗量|{lastCureHp} 触发阈值|{buffData.LastLongValue} 触发比例|{buffData.Value}% 当前可触发次数|{times}");
            }
            if (times < 1)
            {
                return;
            }
            var scopeTime = treasureLost + "_Time";
            var time = buffData.Unit.UnitData.BattleData.QueryLong(scopeTime);
            // Triggers are spaced by a gap in FixedMSTime. For example, a stored time of 10000 and
            // a current time of 30000 differ by 20000, which is below 25000, so the call returns
            // and the healing total is kept.
            if (time > 0 && battleField.FrameTimer.FixedMSTime - time < 25000)
            {
                return;
            }
            buffData.Unit.UnitData.BattleData.SetOther(scopeTime, battleField.FrameTimer.FixedMSTime);
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"第{battleField.FrameTimer.FixedTime}秒：------契物-圣光福音  剩余可用次数|{times - 1}");
            }
            // Only one threshold is used up per trigger, so any surplus, even several thresholds,
            // stays for later triggers.
            lastCureHp -= buffData.LastLongValue;
            buffData.Unit.UnitData.BattleData.SetOther(treasureLost, lastCureHp);
            ETModel.SingleComponent<BuffHelper>.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.FromUnit, false);
        }
        /// <summary>
        /// 40106（领域类）契物-圣光福音 被动BUFF【领域持续时间+1
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        private void Throne_40016_2(BuffData buffData, bool isAdd)
        {
            // Acts only for a guard unit whose last healing was of the Cure kind and which carries
            // buff 10011699.
            if (!isAdd || buffData.Unit?.LifeComponent == null || buffData.Unit.BuffComponent == null)
            {
                return;
            }
            if (!buffData.Unit.IsGuard)
            {
                return;
            }
            var targetLifeCom = buffData.Unit.LifeComponent;
            if (targetLifeCom.LastCureSkillKind != (int)SkillKind.Cure)
            {
                return; //治疗类
            }
            var battleBuffCom = buffData.Unit.BuffComponent;
            if (!battleBuffCom.ExistBuff(10011699))
            {
                return;
            }
            // LastIntValue counts extensions already granted, capped at Value.
            if (buffData.LastIntValue >= buffData.Value.int_value)
            {
                return;
            }
            buffData.LastIntValue++;
            var refresh = false;
            // Extends whichever of the three consecutive buff ids from 10011699 downward are
            // present and not disposed. The count above is spent even when none is refreshed.
            for (int i = 0; i < 3; i++)
            {
                var temp = battleBuffCom.GetBuff(10011699 - i);
                if (temp != null && !temp.IsDisposed)
                {
                    temp.ExtTaskTime++;
                    refresh = true;
                }
            }
            if (refresh && Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"第{buffData.BattleField.FrameTimer.FixedTime}秒：------契物-圣光福音 [{buffData.Unit.GetName()}] 额外增加领域持续时间1秒");
            }
        }
        /// <summary>
        /// Registers a target filter under this buff's id, or removes it according to isAdd, so the
        /// unit prefers living targets at or below the LowHpLine HP fraction.
        /// </summary>
        private void PriorityAtkLowHp(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return;
            }
            var hp = buffData.Other.QueryFix64("LowHpLine");
            if (hp <= Fix64.zero)
            {
                ETModel.Log.Error($"没有填写优先攻击血量比例: {buffData.Config.Id} - {buffData.Config.BuffType}");
                return;
            }
            // The percent is turned into a fraction once, and the closure below captures it. For
            // example, 30 becomes 0.3.
            hp /= Fix64.hundred;
            buffData.BattleField.FightComponent.UpdateUnitCheck(buffData.Unit,isAdd,buffData.Id,targetId=> 
            {
                var target = buffData.BattleField.GetUnit(targetId, true);
                if (target == null||target.IsDie)
                {
                    return false;
                }
                var res = target.HpPercent <= hp;
                return res;
            });
        }

        //伤害转换如果该单位当前生命值低于某个比例则额外增加伤害
        private void Damge_ToPerLowHp(BuffData buffData, bool isAdd)
        {
            // Adds bonus damage on add, scaled by how far the target's HP fraction is below
            // LowHpLine.
            if (buffData.Unit == null || buffData.TargetUnit == null || !isAdd)
            {
                return;
            }
            var hp = buffData.Other.QueryFix64("LowHpLine") / Fix64.hundred;
            if (hp <= Fix64.zero || buffData.DamagePercent <= 0)
            {
                ETModel.Log.Error($"Buff没有填写正确: ConfigId|{buffData.Config.Id} - Id|{buffData.Id}");
                return;
            }
            if (!CheckNeedBuff(buffData, buffData.TargetUnit))
            {
                return;
            }
            var targetHP = buffData.TargetUnit.HpPercent;
            var order = buffData.DamagePercent / Fix64.hundred;
            // Bonus levels are counted in steps of DamagePercent. For example, a line of 0.5,
            // target HP 0.2 and a step of 0.1 give 3 levels. With Value 5 the RealDamage bonus
            // becomes 0.15. A target at or above the line gives no levels and no bonus.
            var lv = ((hp - targetHP) / order).int_value;
            if (lv <= 0)
            {
                return;
            }
            var add = (buffData.Value / Fix64.hundred) * lv;
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 对低于{hp}%血量伤害加成---{add} = {(buffData.Value / Fix64.hundred)} x {lv}");
            }
            // The bonus is added to the unit's RealDamage other-value, so bonuses from several
            // buffs add together.
            buffData.Unit.BattleData.AddOther("RealDamage", add);
        }

        //伤害转换给减速的敌人单位追加减伤
        private void Damge_ToExistBuff(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null || buffData.TargetUnit == null || !isAdd)
            {
                return;
            }
            if (!CheckNeedBuff(buffData, buffData.TargetUnit))
            {
                return;
            }
            // When DamagePercent equals 9999999, the bonus also requires RealDamageType to be at
            // least that same value.
            if (buffData.DamagePercent == 9999999)
            {
                var damageType = buffData.Unit.BattleData.QueryLong("RealDamageType");
                if (damageType < 9999999)
                {
                    return;
                }
            }
            var add = buffData.Value / Fix64.hundred;
            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog &&buffData.BattleField.EnableLog)
            {
                ETModel.Log.Info($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 对减速敌人伤害加成---{add}");
            }
            // Adds Value percent as a fraction to RealDamage. For example, 20 adds 0.2.
            buffData.Unit.BattleData.AddOther("RealDamage", add);
        }

        #endregion
    }
}
