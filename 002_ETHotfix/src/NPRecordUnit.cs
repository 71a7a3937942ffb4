/*
 * Records a target unit for the current skill, either through RecordUnit or, with IsNum, as a
 * per-target hit counter in the release data.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 记录
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/记录单位")]
    public class NPRecordUnit : NPImpactData
    {
        [CustomLabel("是否记录")]
        public bool IsRecord;
        [CustomLabel("记录次数")]
        public bool IsNum;
        [CustomLabel("是否主技能记录")]
        public bool IsMain;
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        protected override void OnInit()
        {
            this.IsSelfTarget = this.IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // 不是记录次数的方式，单纯记录ID
            if (!IsNum)
            {
                // This path runs before the availability check, so it is taken even when the node
                // is unavailable.
                RecordUnit(target, IsRecord, IsMain);
                return true;
            }
            // 是否可用
            if (UnAvailable)
            {
                return false;
            }
            if (target == null)
            {
                return true;
            }
            // 记录
            DData releaseData = RuntimeTree.GetReleaseData(IsMain);
            if (releaseData == null)
            {
                return true;
            }
            // Each call adds 1 under "R_" plus the target's Id2Key, so a third hit on the same
            // target leaves 3.
            releaseData.AddInt($"R_{target.Id2Key}", 1);
            return true;
        }
    }
}
