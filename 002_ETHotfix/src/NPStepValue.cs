/*
 * Advances a numeric value stored under Key in the target's BattleData by StepValue on each
 * execution, stopping at LimitValue. Before stepping, it records the previous value in the tree's
 * DData under the chosen record type.
 */
using NPBehave;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/步进值")]
    public class NPStepValue : NPImpactData
    {
        [Popup(new string[] {"RecordBuffValue", "RecordDamageValue", "RecordCureValue" }, new string[] { "Buff", "伤害", "治疗" })]
        [CustomLabel("记录类型")] public string Type = "RecordBuffValue";
        [CustomLabel("步进键")] public string Key;
        [CustomLabel("初始值")] public float InitValue;
        [CustomLabel("每次变化值")] public float StepValue;
        [CustomLabel("变化边界值")] public float LimitValue;
        [CustomLabel("是否释放者")] public bool IsSelf;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            if (UnAvailable) return false;

            if (target == null || target.IsDie) return true;
            if (string.IsNullOrEmpty(Key))
            {
                Log.Error($"[{RuntimeTree?.SkillConfig?.Id}] 步进值没有配置步进键");
                return true;
            }

            var battleData = target.BattleData;
            if (battleData == null) return true;

            // InitValue is used only when the key does not exist yet. For example, with Init 10,
            // Step -2 and Limit 4, the first run records 10 and stores 8, and later runs stop at
            // 4.
            var preValue = battleData.ExistKey(Key) ? battleData.QueryFix64(Key) : Fix64.New(InitValue);
            RuntimeTree.DData.SetFix64(Type, preValue); //记录前值，给被动技能读取数值用

            var steepValue = Fix64.New(StepValue);
            var newValue = preValue + steepValue;

            // A negative step clamps from below and a positive step clamps from above. A zero step
            // stores the same value back.
            if (steepValue < Fix64.zero) //往下读
            {
                newValue = Fix64.Max(newValue, Fix64.New(LimitValue));
            }
            else if (steepValue > Fix64.zero)
            {
                newValue = Fix64.Min(newValue, Fix64.New(LimitValue));
            }

            // The stepped value is written with SetOther under the same key it was read from.
            battleData.SetOther(Key, newValue);
            return true;
        }
    }
}
