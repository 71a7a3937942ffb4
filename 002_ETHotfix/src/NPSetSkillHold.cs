/*
 * Adjusts a skill's release hold count, which the inspector labels describe as blocking new
 * releases while held. Operate 0 adds one hold, 1 removes one and 2 clears all; other values
 * change nothing. With IsMainSkill, the main release's skill is used when that release differs
 * from the current one and is still available. Every path returns true.
 */
using System;
using NPBehave;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 设置技能状态
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/设置技能释放占用")]
    public class NPSetSkillHold : NPImpactData
    {
        /// <summary>
        /// 操作
        /// </summary>
        [CustomLabel("操作（占用中本技能无法开始新的释放）")]
        [Popup(new int[] { 0, 1, 2 }, "增加占用", "解除占用", "清空占用")]
        public int Operate;
        /// <summary>
        /// 作用于主技能
        /// </summary>
        [CustomLabel("是否作用于主技能")]
        public bool IsMainSkill = false;
        public override bool IsArray => true;
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            await ETTask.CompletedTask;
            // 技能不可用
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            if (releaseData == null)
            {
                return true;
            }
            if(IsMainSkill)
            {
                long mainID = releaseData.QueryLong("MainIID");
                if(mainID != releaseID && !battleField.UnAvailableSkill(mainID))
                {
                    // If the main release data cannot be found, the current release is kept.
                    releaseData = battleField.SkillRelease.Get(mainID) ?? releaseData;
                }
            }

            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            // A missing or disposed skill is left alone.
            if (skillData == null || skillData.IsDisposed)
            {
                return true;
            }
            switch (Operate)
            {
                case 0:
                    skillData.AddReleaseHold(1);
                    break;
                case 1:
                    skillData.AddReleaseHold(-1);
                    break;
                case 2:
                    skillData.ClearReleaseHold();
                    break;
            }
            return true;
        }
    }
}
