/*
 * Writes a bool, int or Fix64 entry into the release data of a skill owned by the target, either
 * the skill named by SkillId or the main skill. The key is CustomKey when set, otherwise Key, and
 * IsBool, IsInt and IsFloat decide both the branch taken and the editor fields shown.
 * Player-feature scaling reads a value from the tree owner's BattleData and multiplies the written
 * number by it. Float values can also scale by target count, shield amounts from the current
 * release, the owner's crit or attack, be added to the stored value, and be capped by
 * FloatLimitValue.
 */
using NPBehave;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/设置技能值")]
    public class NPSetSkillValue : NPImpactData
    {
        [Popup(new string[] { "", "IgnoreLink" }, new string[] { "无", "无视链接" })]
        [CustomLabel("键")] public string Key = "";
        [CustomLabel("自定义键")] public string CustomKey = "";
        [Popup(new string[] { "", "MultiTargetsNum", "ShieldCostValue", "ShieldRemainValue", "Crit10", "Crit5", "Attack" }, new string[] { "无", "x目标数量", "x护盾吸收值", "x护盾剩余值", "x每10%暴击", "x每5%暴击", "x攻击力" })]
        [CustomLabel("值类型")] public string ValueType = "";
        [CustomLabel("指定技能ID（不填为主技能）")] public int SkillId;
        [CustomLabel("是否释放者触发")] public bool IsSelf;
        [CustomLabel("读取玩家属性")] public bool IsPlayerFeature;
        [Conditional("IsFeature")]
        [Popup(new string[] { "", "HpHigh50" }, new string[] { "无", "血量高于50%" })]
        [CustomLabel("属性条件")] public string FeatureCond = "";
        [Conditional("IsFeature")]
        [CustomLabel("属性Key")] public string FeatureKey;
        [Conditional("IsFeature")]
        [CustomLabel("属性转化比例/")] public float FeatureTimes;
        [Conditional("IsFeature")]
        [CustomLabel("属性比例*")] public float FeaturePercent;

        [Conditional("IsBool")]
        [CustomLabel("值")] public bool BoolValue;

        [Conditional("IsInt")]
        [CustomLabel("目标Int值")] public int IntValue;

        [Conditional("IsFloat")]
        [CustomLabel("目标Float值")] public float FloatValue;
        [Conditional("IsFloat")]
        [CustomLabel("目标限制值")] public float FloatLimitValue;
        [Conditional("GetShowAdd")]
        [CustomLabel("是否增加")] public bool IsAdd;

        public bool IsFeature => IsPlayerFeature;
        public bool IsCustom => !string.IsNullOrEmpty(CustomKey);
        /// <summary>
        /// IsBool and IsInt test only Key, even when CustomKey is set. IsBool is checked first, so
        /// a custom key with Key left at IgnoreLink still takes the bool branch.
        /// </summary>
        public bool IsBool => Key == "IgnoreLink";
        public bool IsInt => Key == "ActionDataExcuteCount" || Key == "CauseSkillDamage" || Key == "Upper" || Key == "DisableCount" || Key == "AvailableCount";
        /// <summary>
        /// Any custom key is treated as a float unless Key itself is a bool or int key.
        /// </summary>
        public bool IsFloat => IsCustom || (!IsBool && !IsInt);
        public bool GetShowAdd => IsInt || IsFloat;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (UnAvailable) return false;

            var key = CustomKey;
            if (!IsCustom) key = Key;
            // An empty resolved key writes nothing and reports success.
            if (string.IsNullOrEmpty(key)) return true;
            if (target == null || target.IsDie || target.SkillComponent == null) return true;

            // A SkillId of zero or less selects the main skill.
            var skillData = (SkillId > 0) ? target.SkillComponent.GetSkillData(SkillId) : target.SkillComponent.MainSkill;
            if (skillData == null) return true;

            // releaseData belongs to the current release and feeds only the shield value types.
            // ddata is the store actually written, and it belongs to the target's chosen skill.
            var releaseData = battleField.SkillRelease.Get(releaseID);
            var ddata = skillData.GetReleaseData();
            if (ddata == null) return true;

            // Feature, crit and attack values come from the tree owner's unit, not from the
            // target.
            var runTree = OwnerRuntimeTree as ETRuntimeTree;
            Fix64 perValue = 0;
            if (IsFeature)
            {
                // With HpHigh50, an owner below half HP skips the write but still returns true.
                if (FeatureCond == "HpHigh50" && runTree.SubUnit.HpPercent < 0.5f) return true;

                Fix64 value = runTree.SubUnit.BattleData?.QueryFix64(FeatureKey) ?? Fix64.zero;
                // For example, a feature value of 250 with FeatureTimes 100 floors to 2. Adding
                // FeaturePercent 50 then gives 2 × 50/100 = 1.
                value = FeatureTimes > 0 ? (Fix64)Fix64.Floor(value / FeatureTimes).int_value : value;
                if (FeaturePercent > 0) value *= FeaturePercent / Fix64.hundred;
                // perValue is used later only when it is positive. A zero or negative result
                // leaves the value unscaled.
                perValue = value;
            }

            if (IsBool)
            {
                ddata.SetBoolean(key, BoolValue);
            }
            else if (IsInt)
            {
                var intValue = IntValue;
                // For example, IntValue 3 with a perValue of 2 gives 6.
                if (perValue > 0) intValue = (intValue * perValue).int_value;

                switch (ValueType)
                {
                    case "MultiTargetsNum":
                        intValue = intValue * runTree.GetTargetsNum();
                        break;
                }
                // IsAdd adds to the stored int, and without it the stored int is overwritten.
                if (IsAdd)
                    ddata.AddInt(key, intValue);
                else
                    ddata.SetInt(key, intValue);
            }
            else if (IsFloat)
            {
                Fix64 newValue = (Fix64)FloatValue;
                switch (ValueType)
                {
                    case "MultiTargetsNum":
                        newValue *= runTree.GetTargetsNum();
                        break;
                    case "ShieldCostValue":
                        {
                            var totalValue = releaseData.QueryInt("CostShield");
                            // Here FloatValue is a percentage. For example, 50 with a CostShield
                            // of 400 gives 200.
                            newValue = (newValue / Fix64.hundred) * totalValue;
                        }
                        break;
                    case "ShieldRemainValue":
                        {
                            var totalValue = releaseData.QueryInt("RemainShield");
                            newValue = (newValue / Fix64.hundred) * totalValue;
                        }
                        break;
                    case "Crit10":
                        {
                            // This counts whole 10% crit steps. For example, crit 0.35 gives 3
                            // steps, and FloatValue 20 yields 0.2 × 3 = 0.6.
                            var value = (runTree.SubUnit.UnitData.Crit / Fix64.DECIMAL_DOT_1).int_value;
                            newValue = (newValue / Fix64.hundred) * value;
                        }
                        break;
                    case "Crit5":
                        {
                            // This counts 5% steps instead, so crit 0.35 gives 7 steps.
                            var value = (runTree.SubUnit.UnitData.Crit / 0.05f).int_value;
                            newValue = (newValue / Fix64.hundred) * value;
                        }
                        break;
                    case "Attack":
                        // FloatValue is read as a percentage of the owner's attack.
                        newValue = (newValue / Fix64.hundred) * runTree.SubUnit.UnitData.Attack;
                        break;
                }

                if (perValue > 0)
                    newValue *= perValue;
                // ReleaseTime is stored as an offset from the battlefield's current fixed time.
                if (key == "ReleaseTime")
                    newValue += battleField.FrameTimer.FixedTime;

                Fix64 setValue = newValue;
                // The cap applies after the addition. For example, a stored 3 plus 4 with a limit
                // of 5 stores 5.
                if (IsAdd) setValue += ddata.QueryFix64(key);
                if (FloatLimitValue > 0 && setValue > FloatLimitValue) setValue = (Fix64)FloatLimitValue;

                ddata.SetFix64(key, setValue);
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
