/*
 * Same value calculation as the skill-value node, but run once over the whole target array through
 * DoArray. The store it writes to depends on the key. By default it is the runtime tree's DData. A
 * few keys go to the current release's data, and ReleaseTime goes to the release data of the
 * release's SkillData. The target units are not read except to count them.
 */
using NPBehave;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/设置值")]
    public class NPSetValue : NPImpactData
    {
        [Popup(new string[] { "", "IsCrit", "ExtLoopCount", "CustomLastTime", "ReleaseDamage", "ExtDamage", "FixDamageValue",
            "ExtBuffValue", "ExtBuffValuePercent", "AreaUpdateAbort", "TreeValue", "KillTarget", "Flag", "ActionDataExcuteCount", 
            "ReleaseTime", "CauseSkillDamage"
        }, new string[] { "无", "暴击", "额外循环次数", "自定义持续时间", "伤害比例", "额外伤害比例", "固定伤害变化值", "额外Buff值",
            "额外Buff值比例", "停止等待", "计数器","击杀敌人", "技能标记位", "技能执行次数", "技能释放时间", "技能造成伤害",
        })]
        [CustomLabel("键")] public string Key = "";
        [CustomLabel("自定义键")] public string CustomKey = "";
        [Popup(new string[] { "", "MultiTargetsNum", "ShieldCostValue", "ShieldRemainValue", "Crit10", "Crit5", "Attack" }, new string[] { "无", "x目标数量", "x护盾吸收值", "x护盾剩余值", "x每10%暴击", "x每5%暴击", "x攻击力" })]
        [CustomLabel("值类型")] public string ValueType = "";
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
        /// Four keys are bools and five are ints. A custom key is still classified by Key, and the
        /// bool branch wins first.
        /// </summary>
        public bool IsBool => Key == "IsCrit" || Key == "AreaUpdateAbort" || Key == "KillTarget" || Key == "Flag";
        public bool IsInt => Key == "ExtLoopCount" || Key == "InvokeIndex" || Key == "TreeValue" || Key == "ActionDataExcuteCount" || Key == "CauseSkillDamage";
        public bool IsFloat => IsCustom || (!IsBool && !IsInt);
        public bool GetShowAdd => IsInt || IsFloat;

        /// <summary>
        /// Returning true makes the node run through DoArray with all targets at once.
        /// </summary>
        public override bool IsArray => true;

        public async override ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            var runTree = OwnerRuntimeTree as ETRuntimeTree;

            var key = CustomKey;
            if (!IsCustom) key = Key;
            if (string.IsNullOrEmpty(key)) return true;

            var releaseData = battleField.SkillRelease.Get(releaseID);
            // The tree's DData is the default store for every key not listed below.
            var ddata = runTree.DData;
            switch (key)
            {
                // These keys are written into the current release's data instead.
                case "ReleaseDamage":
                case "Flag":
                case "ActionDataExcuteCount":
                case "CauseSkillDamage":
                    ddata = releaseData;
                    break;
                // ReleaseTime goes into the SkillData's own release data, found through the
                // current release.
                case "ReleaseTime":
                    var skillData = releaseData.Query<SkillData>("SkillData");
                    ddata = skillData.GetReleaseData();
                    break;
            }

            Fix64 perValue = 0;
            if (IsFeature)
            {
                // This applies the same owner-HP condition and feature scaling as the skill-value
                // node.
                if (FeatureCond == "HpHigh50" && runTree.SubUnit.HpPercent < 0.5f) return true;

                Fix64 value = runTree.SubUnit.BattleData?.QueryFix64(FeatureKey) ?? Fix64.zero;
                value = FeatureTimes > 0 ? (Fix64)Fix64.Floor(value / FeatureTimes).int_value : value;
                if (FeaturePercent > 0) value *= FeaturePercent / Fix64.hundred;
                perValue = value;
            }
            
            if (IsBool)
            {
                ddata.SetBoolean(key, BoolValue);
            }
            else if (IsInt)
            {
                var intValue = IntValue;
                // The scaled int is converted back through int_value.
                if (perValue > 0) intValue = (intValue * perValue).int_value;

                switch (ValueType)
                {
                    case "MultiTargetsNum":
                        // A null array counts as zero targets, so the written value becomes 0. For
                        // example, IntValue 2 with 3 targets gives 6.
                        intValue = intValue * (targets?.Length ?? 0);
                        break;
                }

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
                        // The float form has the same null handling, so 1.5 with 4 targets gives
                        // 6.
                        newValue *= (targets?.Length ?? 0);
                        break;
                    case "ShieldCostValue":
                        {
                            var totalValue = releaseData.QueryInt("CostShield");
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
                            var value = (runTree.SubUnit.UnitData.Crit / Fix64.DECIMAL_DOT_1).int_value;
                            newValue = (newValue / Fix64.hundred) * value;
                        }
                        break;
                    case "Crit5":
                        {
                            var value = (runTree.SubUnit.UnitData.Crit / 0.05f).int_value;
                            newValue = (newValue / Fix64.hundred) * value;
                        }
                        break;
                    case "Attack":
                        newValue = (newValue / Fix64.hundred) * runTree.SubUnit.UnitData.Attack;
                        break;
                }
                if (perValue > 0) 
                    newValue *= perValue;
                // The time is stored as an offset from the current fixed time.
                if (key == "ReleaseTime")
                    newValue += battleField.FrameTimer.FixedTime;

                Fix64 setValue = newValue;
                // The addition reads from the chosen store, and the cap is applied afterwards.
                if (IsAdd) setValue += ddata.QueryFix64(key);
                if (FloatLimitValue > 0 && setValue > FloatLimitValue) setValue = (Fix64)FloatLimitValue;

                ddata.SetFix64(key, setValue);
            }
            await Task.CompletedTask;
            return true;
        }
    }
}
