/*
 * Condition node that compares the target's current HP with a fixed or percentage threshold and
 * returns the result. A missing or dead target yields false.
 */
using NPBehave;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("98_废弃/判断对象血量")]
    public class NPCompartHp : NPImpactData
    {
        [Popup("GetConditionOpTypes", true)]
        [CustomLabel("比较")] public string Operator = "Equal";
        [CustomLabel("比较值")] public int Value;
        [CustomLabel("是否是百分比")] public bool IsPercent;

        public PopupValues<string> GetConditionOpTypes { get { return BehaviourHelper.ConditionOpTypes; } }

        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
                return false;

            var currentHp = target.Hp;
            // In percent mode the multiply happens before the divide. For example, MaxHp 2000 with
            // Value 30 gives a threshold of 600.
            var value = IsPercent ? (target.MaxHp * Value / 100) : Value;
            switch (Operator)
            {
                case "Equal":
                    return currentHp == value;
                case "NoEqual":
                    return currentHp != value;
                case "Greater":
                    return currentHp > value;
                case "Smaller":
                    return currentHp < value;
            }
            // An operator string that matches no case yields false.
            return false;
        }
    }
}
