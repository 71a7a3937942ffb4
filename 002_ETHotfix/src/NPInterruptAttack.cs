/*
 * Sets the target unit's UnitData.InterruptAttack flag to interrupt its attack. OnInit copies
 * IsSelf into IsSelfTarget. A null or dead target is skipped but still reported as success.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 打断普通攻击
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/打断普攻")]
    public class NPInterruptAttack : NPImpactData
    {
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return true;
            }
            target.UnitData.InterruptAttack = true;
            return true;
        }
    }
}
