/*
 * Impact node that applies a buff to a target unit. Execute reads the skill release and its
 * SkillData, skips targets whose monster type does not match the skill's optional BuffMonsterType,
 * and then picks one of two paths. When BuffId is positive, InitBuff builds the buff from this
 * node's own fields. Otherwise SkillHelper.AddBuff applies the skill's own buff. OnInit gives the
 * node a unique Id, and InitBuff uses that Id as the key of the buff instance on the target.
 */
using System;
using NPBehave;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("98_废弃/oldBuff")]
    public class NPBuff : NPImpactData
    {
        /// <summary>
        /// Key of the buff instance on the target. OnInit fills it when it is zero, and InitBuff
        /// uses it to find an existing buff.
        /// </summary>
        [CustomLabel("唯一ID")] public long Id;
        /// <summary>
        /// Config ID looked up in UnitBuffConfigCategory. Zero or negative makes Execute use
        /// SkillHelper with the skill's own buff instead.
        /// </summary>
        [ChangeTrigger("OnIdChange")] public int BuffId;
        /// <summary>
        /// The popup lists BehaviourHelper.BuffSelectTypes, and picking an entry copies it into
        /// BuffId through OnTypeSelected.
        /// </summary>
        [Popup("GetBuffSelectTypes", true)]
        [ChangeTrigger("OnTypeSelected")]
        [CustomLabel("可选类型")] public int SelectType;

        [CustomLabel("数值")] public float Value;
        [CustomLabel("概率")] public float Prop;
        [CustomLabel("范围")] public float Area;
        [CustomLabel("伤害比例")] public float DamagePercent;
        [CustomLabel("持续时间")] public float LastTime;
        [CustomLabel("最大层数")] public int MaxCount;
        [CustomLabel("界限值")] public float CheckLine;

        public PopupValues<int> GetBuffSelectTypes { get { return BehaviourHelper.BuffSelectTypes; } }
        public bool ExistOther => ExistCheckLine;
        /// <summary>
        /// Only these four buff IDs report true, and ExistOther just mirrors this check.
        /// </summary>
        public bool ExistCheckLine => BuffId == 85 || BuffId == 86 || BuffId == 87 || BuffId == 88;
        private void OnIdChange(int from, int to) { }
        private void OnTypeSelected(int from, int to)
        {
            // Reselecting the same entry leaves BuffId untouched.
            if (from == to) return;

            OnIdChange(BuffId, SelectType);
            BuffId = SelectType;
        }

        protected override void OnInit()
        {
            // A nonzero Id already stored in the node data is kept, so only unassigned nodes take
            // a fresh ID from the runtime tree.
            if (Id == 0)
            {
                Id = RuntimeTree.GetUniqueId(false);
            }
        }

        public async override ETModel.ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A missing or dead target counts as success, while UnAvailable reports failure.
            if (target == null || target.IsDie) return true;
            if (UnAvailable) return false;

            var releaseData = battleField.SkillRelease.Get(releaseID);
            var skillData = releaseData.Query<SkillData>("SkillData");
            // The filter is active only when BuffMonsterType is positive. For example, a value of
            // 2 against a target of type 1 returns true with no buff applied.
            var buffMonsterType = skillData.Other.QueryInt("BuffMonsterType");
            if (buffMonsterType > 0 && (int)target.RefData.MonsterType != buffMonsterType)
                return true;

            if (BuffId > 0)
                InitBuff(skillData, target);
            else
                SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID);
            await ETTask.CompletedTask;
            return true;
        }

        private void InitBuff(SkillData skillData, SubUnit target)
        {
            // An unknown BuffId is logged and ignored.
            var buffConfig = UnitBuffConfigCategory.Instance.Get(BuffId);
            if (buffConfig == null)
            {
                Log.Error($"配置了无效的BuffID: {BuffId}");
                return;
            }

            // If Id is still zero, the skill ID becomes the instance key.
            var buffId = Id;
            if (buffId == 0) buffId = skillData.SkillID;

            // When the target already holds a buff under this key, only the ID-based
            // BuffHelper.AddBuff is called. In that case no new BuffData is built, and Value,
            // LastTime and the other fields are not applied.
            var buffData = target.BuffComponent.GetBuff(buffId);
            if (buffData != null)
            {
                SingleComponent<BuffHelper>.Instance.AddBuff(BuffId, target, skillData.Unit, buffId);
                return;
            }

            var data = BuffData.Create(buffConfig);
            data.FromSkillRelease = skillData.ReleaseID;
            data.Id = buffId;
            // The editor floats are converted to Fix64 and overwrite the values the config
            // created.
            data.Value = (Fix64)Value;
            data.Prob = (Fix64)Prop;
            data.Area = (Fix64)Area;
            data.DamagePercent = (Fix64)DamagePercent;
            data.LastTime = (Fix64)LastTime;
            // A MaxCount or CheckLine of zero or less keeps the config's value. A positive
            // CheckLine replaces Other with a new DData holding LowHpLine.
            if (MaxCount > 0) data.MaxCount = MaxCount;
            if (CheckLine > 0)
            {
                data.Other = new DData();
                data.Other.SetFix64("LowHpLine", (Fix64)CheckLine);
            }

            // The unit that owns the skill is passed as the source of the buff.
            SingleComponent<BuffHelper>.Instance.AddBuff(data, target, skillData.Unit, false);
        }
    }
}
