/*
 * Forces a unit to die through SubUnit.ForceDead. While the release is still available, the HP
 * value it returns is added to the release's CauseSkillDamage counter.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 击杀目标（成功返回true）
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/击杀目标")]
    public class NPKillTarget : NPImpactData
    {
        [CustomLabel("是否反转")]
        public bool IsRevert;
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (UnAvailable) { return false; }
            if (target == null || target.IsDie)
            {
                return true;
            }
            SubUnit targetOwner = RuntimeTree.SubUnit;
            // With IsRevert the roles swap: the tree's own unit dies, and the original target
            // becomes the killer whose Id goes to ForceDead. After the swap only IsDie is
            // rechecked, on the new victim.
            if (IsRevert)
            {
                (target, targetOwner) = (targetOwner, target);
                if (target.IsDie) { return true; }
            }
            int hpValue = target.ForceDead(targetOwner.Id, releaseID);
            // If the release has already expired, no damage record is written and the kill still
            // counts as success.
            if (!battleField.UnAvailableSkill(releaseID))
            {
                DData releaseData = battleField.SkillRelease.Get(releaseID);
                releaseData.AddInt("CauseSkillDamage", hpValue);//记录下技能造成秒杀伤害值
            }
            return true;
        }
    }
}
