/*
 * Writes a number taken from a unit into the runtime tree's data under the key named by Type, for
 * later nodes to read. DoArray works out the target count and resets the stored value unless IsAdd
 * is set. It then chooses which units to process: a checked target or trigger from the release,
 * the tree's own unit, the tree's current target, all targets, or just the first. For each unit,
 * Execute reads a base value selected by ValueType and optionally multiplies in a player
 * attribute. It divides by the target count when averaging, applies Percent and IsPercent, and
 * adds the result to the record. m_TargetNum is set in DoArray and read in Execute, so DoArray
 * must run first for averaging.
 */
using System;
using NPBehave;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 记录值
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/记录值")]
    public class NPRecordValue : NPImpactData
    {
        /// <summary>
        /// Type is both the popup choice and the data key the value is stored under; "RecordBuffId"
        /// is stored as an int and "RecordShootPos" as a position.
        /// </summary>
        [Popup(new string[] { "RecordBuffId", "RecordBuffValue", "RecordDamageValue", "RecordCureValue", "RecordShootPos" },
            "BuffId", "Buff", "伤害", "治疗", "发射位置")]
        [CustomLabel("类型")]
        public string Type = "RecordBuffValue";

        /// <summary>
        /// 读角色玩家属性
        /// </summary>
        [CustomLabel("读取玩家属性")]
        public bool IsPlayerFeature;

        /// <summary>
        /// Only "HpHigh50" is tested in Execute; the empty option leaves the condition passing.
        /// </summary>
        [Popup(new string[] { "", "HpHigh50" }, "无", "血量高于50%")]
        [CustomLabel("属性条件")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public string FeatureCond = "";
        [Popup("GetTargetUnitType", true)]
        [CustomLabel("目标类型")]
        public int TargetUnitType;
        /// <summary>
        /// Codes above 99000 are read as unit attributes through UnitHelper; the small codes are
        /// handled case by case in Execute.
        /// </summary>
        [Popup(new int[] { 1, 99001, 99002, 99006, 99007, 99083, 2, 3, 4, 5, 6, 7, 8, 9, 10 },
            "释放者对目标伤害", "总血量", "攻击", "物防", "魔防", "暴击", "剩余护盾值", "技能造成伤害", "累计值", "溢出治疗值", "层数护盾", "Buff层数", "属性值", "减免值", "发射偏移")]
        [CustomLabel("值类型")]
        public int ValueType = 1;
        [CustomLabel("值")]
        [Conditional("ShowValue", BoolTest.ShowIfTrue)]
        public float Value;
        [CustomLabel("值")]
        [Conditional("ShowIntValue", BoolTest.ShowIfTrue)]
        public int IntValue;
        [CustomLabel("键值")]
        [Conditional("ShowStrValue", BoolTest.ShowIfTrue)]
        public string StrValue;
        /// <summary>
        /// Percent is applied as Percent / 100, and zero means no scaling.
        /// </summary>
        [CustomLabel("值比例")]
        public float Percent;
        [CustomLabel("是否目标属性")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public bool IsTargetAttr;
        [CustomLabel("是否追加比例")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public bool IsAttrExPercent;
        [CustomLabel("属性Key")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public string FeatureKey;
        /// <summary>
        /// A positive FeatureTimes divides the attribute and floors the result before
        /// FeaturePercent is applied.
        /// </summary>
        [CustomLabel("属性转化比例/")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public float FeatureTimes = 0f;
        [CustomLabel("属性比例*")]
        [Conditional("IsFeature", BoolTest.ShowIfTrue)]
        public float FeaturePercent = 0f;

        [CustomLabel("是否百分比")]
        public bool IsPercent;
        [CustomLabel("是否叠加")]
        public bool IsAdd;
        [CustomLabel("是否所有目标")]
        public bool IsAll;
        /// <summary>
        /// With IsAverage, Execute divides each value by the target count that DoArray found.
        /// </summary>
        [CustomLabel("是否平分目标")]
        public bool IsAverage;
        [CustomLabel("是否包含死亡")]
        public bool IsContainDie;
        [CustomLabel("是否释放者")]
        public bool IsSelf;

        // 记录自身时也需要能判断目标，则需要连接到目标攻击后的节点下，否则目标记录不到
        private int m_TargetNum = 0;

        public PopupValues<int> GetTargetUnitType => BehaviourHelper.DamageLimitUnit;
        /// <summary>
        /// Inspector helpers: Value shows for code 4, IntValue for codes 7 and 8, and StrValue for
        /// code 8.
        /// </summary>
        public bool ShowValue => this.ValueType == 4;
        public bool ShowIntValue => this.ValueType == 7 || this.ValueType == 8;
        public bool ShowStrValue => this.ValueType == 8;
        public bool IsFeature => IsPlayerFeature;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targetIds)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            // The count defaults to 1 and takes the list size only when the tree is not tied to a
            // single impact target.
            this.m_TargetNum = 1;
            if (!runtimeTree.DData.QueryBoolean("ImpactTarget", false)
                && targetIds != null && targetIds.Count > 0)
            {
                this.m_TargetNum = targetIds.Count;
            }
            // 下一轮都是覆写，那么这轮先初始化一次
            if (!this.IsAdd)
            {
                // Without IsAdd the record is zeroed here, so this run's Execute calls sum from
                // zero; with IsAdd they keep adding to whatever earlier runs left.
                SetValue(GetData(battleField, releaseID), Fix64.zero, true);
            }

            // 作为技能时，使用技能的间接目标
            if (TargetUnitType != 0)
            {
                DData runtimeData = battleField.SkillRelease.Get(releaseID);
                // 目标类型：2-Target，其他 Trigger
                string key = TargetUnitType == 2 ? "CheckTargetId" : "CheckTriggerId";
                long thorId = runtimeData.QueryLong(key);
                SubUnit subUnit = battleField.GetUnit(thorId);
                // An id with no unit behind it ends the node with success, leaving only the reset
                // above.
                if (subUnit != null)
                {
                    bool result = await DoTarget(battleField, releaseID, subUnit);
                    return result;
                }
                return true;
            }

            // 自己记录
            if (IsSelf)
            {
                // Recording the tree's own unit takes priority over the impact target and the
                // target list.
                var result = await DoTarget(battleField, releaseID, runtimeTree.SubUnit);
                return result;
            }

            // 下面都是来自攻击节点后，这时间接目标，就由添加此节点的节点决定了
            if (runtimeTree.DData.QueryBoolean("ImpactTarget", false))
            {
                // After an attack node, the tree's "Target" id decides the unit and targetIds is
                // ignored.
                long target = runtimeTree.DData.QueryLong("Target");
                var result = await DoTarget(battleField, releaseID, battleField.GetUnit(target));
                return result;
            }

            // 遍历所有目标
            if (targetIds == null || targetIds.Count == 0)
            {
                return true;
            }
            if (IsAll)
            {
                // Targets are processed in list order, and the loop stops at the first false
                // result.
                for (int i = 0; i < targetIds.Count; i++)
                {
                    var result = await DoTarget(battleField, releaseID, battleField.GetUnit(targetIds[i]));
                    if (!result)
                    {
                        return false;
                    }
                }
                return true;
            }
            // 第一个目标
            else
            {
                // Without IsAll only the first id is recorded.
                var result = await DoTarget(battleField, releaseID, battleField.GetUnit(targetIds[0]));
                return result;
            }
        }
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // 是否可用
            if (UnAvailable)
            {
                return false;
            }
            // A null target succeeds without recording; a dead target is also skipped unless
            // IsContainDie is set.
            if (target == null)
            {
                return true;
            }
            DData data = GetData(battleField, releaseID);
            if (data == null)
            {
                return true;
            }
            if (!IsContainDie && target.IsDie)
            {
                return true;
            }
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            Fix64 baseValue = Fix64.zero;
            if (IsFeature)
            {
                // 来自玩家属性
                bool confirm = true;
                // 来自自己
                SubUnit subUnit = IsTargetAttr ? target : runtimeTree.SubUnit;
                switch (FeatureCond)
                {
                    // With HpHigh50 the attribute counts only while that unit's HpPercent is above
                    // 0.5; otherwise baseValue stays zero.
                    case "HpHigh50":
                        // 自己血量高于50%
                        confirm = subUnit.HpPercent > (Fix64)0.5;
                        break;
                }
                if (confirm)
                {
                    // 读取属性
                    baseValue = subUnit.BattleData?.QueryFix64(FeatureKey) ?? Fix64.zero;
                    // 属性数值转换
                    if (FeatureTimes > 0)
                    {
                        // Example: an attribute of 250 with FeatureTimes 100 becomes Floor(2.5) =
                        // 2, and FeaturePercent 50 then makes it 1.
                        baseValue = Fix64.Floor(baseValue / FeatureTimes).int_value;
                    }
                    // 属性转换比例
                    if (baseValue > 0 && FeaturePercent > 0)
                    {
                        baseValue *= FeaturePercent / Fix64.hundred;
                    }
                }
            }


            // 平分目标数量
            int targetNum = IsAverage ? this.m_TargetNum : 1;

            Fix64 fValue = Fix64.zero;
            // 来自单位属性
            if (this.ValueType > 99000)
            {
                // Codes above 99000 bypass the switch and read the target's attribute through
                // GetRealValue.
                fValue = SingleComponent<UnitHelper>.Instance.GetRealValue(target.UnitData, ValueType);
            }
            else
            {
                switch (ValueType)
                {
                    // 释放者对目标伤害
                    case 1:
                        // Case 1 reads the damage the tree's unit has dealt to this target,
                        // through GetDamageEx.
                        fValue = runtimeTree.SubUnit.GetDamageEx(target.Id);
                        break;
                    // 剩余护盾值
                    case 2:
                        fValue = target.UnitData.Shield.TotalRemainShield;
                        break;
                    // 技能造成伤害
                    case 3:
                        DData skillData = battleField.SkillRelease.Get(releaseID);
                        // Missing release data yields zero.
                        fValue = skillData?.QueryInt("CauseSkillDamage") ?? 0;
                        break;
                    // 累计值
                    case 4:
                        fValue = this.Value;
                        break;
                    // 溢出治疗值
                    case 5:
                        fValue = runtimeTree.DData.QueryInt("OverCure");
                        break;
                    // 层数
                    case 6:
                        fValue = target.UnitData.Floor;
                        if (Type == "RecordBuffId")
                        {
                            fValue += 322;
                        }
                        break;
                    // Buff层数
                    case 7:
                        {
                            BuffData buffData = target.BuffComponent.GetBuff(IntValue);
                            // A missing buff counts as zero layers; otherwise its reference count
                            // is used.
                            fValue = buffData == null ? Fix64.zero : (Fix64)buffData.RefCounter.RefCount;
                            break;
                        }
                    // 属性值
                    case 8:
                        {
                            if (target.BattleData == null)
                            {
                                fValue = Fix64.zero;
                                break;
                            }
                            // 这个属性是否存在，存在就不须要重算玩家的属性了
                            if (!SingleComponent<GlobalAttrHelper>.Instance.ExistKey(StrValue))
                            {
                                // Keys unknown to GlobalAttrHelper are read straight from
                                // BattleData with no scaling.
                                fValue = target.BattleData.QueryFix64(StrValue);
                                break;
                            }
                            // 属性值的流程和怪物有一点区别
                            AttrConfig cfg = AttrConfigCategory.Instance.GetConfig(StrValue);
                            
                            bool isValue = cfg?.IsValue ?? false;
                            // Configs marked IsValue scale by 1, and all others, a missing config
                            // included, by Fix64.hundred, so a stored 0.25 becomes 25.
                            Fix64 defScale = isValue ? Fix64.one : Fix64.hundred;
                            // 分组数据key
                            long groupKey = AttrType.BuildKey(100, IntValue);
                            // The group key is built from 100 and IntValue; a missing group or
                            // value gives zero.
                            fValue = defScale * target.BattleData.Groups?.GetGroup(groupKey)?.GetValue(StrValue) ?? Fix64.zero;
                            break;
                        }
                    // 减免值
                    case 9:
                        fValue = runtimeTree.DData.QueryFix64("ReduceValue");
                        break;
                    // 发射偏移
                    case 10:
                        {
                            // 发射偏移位置
                            if (Type == "RecordShootPos")
                            {
                                // A shoot position is stored as a Fix3 under Type and the method
                                // returns at once, skipping the scaling below; with any other Type
                                // this case leaves the value at zero.
                                Fix3 shootPos = target.Position + target.UnitData.ArrowOffset;
                                data.Set(Type, shootPos);
                                return true;
                            }
                            break;
                        }
                }
            }
            
            // 额外加值，这个不受比例修正
            if (baseValue > 0)
            {
                // With IsAttrExPercent the attribute adds on top of the full value; otherwise it
                // is the whole multiplier. A value of 100 with an attribute of 0.2 gives 120 or
                // 20.
                fValue *= (IsAttrExPercent ? Fix64.one : Fix64.zero) + baseValue;
            }
            // 平分目标
            fValue /= targetNum;
            // 比例
            if (this.Percent != 0)
            {
                // Example: 120 averaged over 3 targets is 40, and Percent 50 makes it 20;
                // IsPercent then multiplies by Fix64.hundred.
                fValue *= this.Percent / 100;
            }
            if (this.IsPercent)
            {
                fValue *= Fix64.hundred;
            }
            // Execute always adds to the existing record; only DoArray's reset overwrites it.
            this.SetValue(data, fValue, false);
            return true;
        }

        private void SetValue(DData data, Fix64 value, bool isInit)
        {
            if (data == null)
            {
                return;
            }
            // The buff id key is always written through SetInt with the integer part, in both
            // reset and add modes.
            if (Type == "RecordBuffId")
            {
                // 这个类型记录目前不走浮点
                data.SetInt(Type, value.int_value);
                return;
            }
            if (isInit)
            {
                data.SetFix64(Type, value);
            }
            else
            {
                data.AddFix64(Type, value);
            }

        }
        private DData GetData(BaseBattleField battleField, long releaseID)
        {
            // The record always lives in the runtime tree's data; the battlefield and release id
            // arguments do not change the result.
            return RuntimeTree.DData;
        }
    }
}
