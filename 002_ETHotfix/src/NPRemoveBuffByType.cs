/*
 * Removes buffs from a unit by a list of types. Each BuffTypeData entry names a type. A type that
 * BattleValueComponent lists under SpecialBuffs is removed buff id by buff id from its set; any
 * other type is removed with RemoveBuffByType.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    public class BuffTypeData
    {
        [CustomLabel("Buff类型")]
        public int BuffType;
        [Popup(nameof(GetBuffSelectTypes), true)]
        [ChangeTrigger(nameof(OnTypeSelected))]
        [CustomLabel("可选类型")]
        public int SelectType;
        public PopupValues<int> GetBuffSelectTypes
        {
            get
            {
                return BehaviourHelper.BuffTypes;
            }
        }

        /// <summary>
        /// Editor change hook: picking a different SelectType copies it into BuffType, the field
        /// Execute reads. Reselecting the same value changes nothing.
        /// </summary>
        private void OnTypeSelected(int from, int to)
        {
            if (from == to)
            {
                return;
            }
            BuffType = SelectType;
        }
    }

    [Serializable]
    public class RemoveBuffTypeList : SerializedFieldList<BuffTypeData> { }
    /// <summary>
    /// 移除增益效果
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/按类型移除增益")]
    public class NPRemoveBuffByType : NPImpactData
    {
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "Buff类型")]
        public RemoveBuffTypeList DataList = new RemoveBuffTypeList();
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A missing target, a dead one, or one without BuffComponent ends with success before
            // the UnAvailable check.
            if (target == null || target.IsDie || target.BuffComponent == null) 
            { 
                return true; 
            }
            if (UnAvailable) { return false; }
            var list = DataList.List;
            // Entries run in list order, and the node succeeds whether or not anything was
            // removed.
            for (int i = 0; i < list.Count; i++)
            {
                BuffTypeData data = list[i];
                int buffType = data.BuffType;
                bool isRet = false;
                // SpecialBuffs takes precedence over the enum cast, so a listed type never reaches
                // RemoveBuffByType.
                if (SingleComponent<BattleValueComponent>.Instance.SpecialBuffs.ContainsKey(buffType))
                {
                    var set = SingleComponent<BattleValueComponent>.Instance.SpecialBuffs[buffType];
                    foreach (var buffId in set)
                    {
                        isRet = target.BuffComponent?.RemoveBuff(buffId) ?? false;
                    }
                }
                else
                {
                    BuffType type = (BuffType)buffType;
                    isRet = target.BuffComponent?.RemoveBuffByType(type) ?? false;
                }
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
