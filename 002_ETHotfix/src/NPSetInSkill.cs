/*
 * Puts the skill's unit into or out of the in-skill state and tracks the current state with an
 * "InSkill" flag on the main release's data. The unit is changed only on a real transition, so
 * repeated set or clear calls do nothing. A missing main release also ends the node with success.
 */
using System;
using NPBehave;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 设置进入技能状态
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/设置处于技能状态")]
    public class NPSetInSkill : NPImpactData
    {
        /// <summary>
        /// 是否设置
        /// </summary>
        [CustomLabel("是否设置（技能状态无法攻击，移动）")]
        public bool IsSet;

        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            long mainID = releaseData.QueryLong("MainIID");
            DData mainData = battleField.SkillRelease.Get(mainID);
            if (mainData == null)
            {
                return true;
            }

            // The flag is read from the main release rather than the current one, so every release
            // that shares that main id sees one state.
            bool inSkill = mainData.QueryBoolean("InSkill");
            if (this.IsSet)
            {
                if (!inSkill)
                {
                    skillData.SkillComponent?.SetInSkill(true);
                    mainData.SetBoolean("InSkill", true);
                }
            }
            else if (inSkill)
            {
                skillData.SkillComponent?.SetInSkill(false);
                // 避免不在技能状态时还卡CD
                skillData.ClearAtkTime(releaseID);
                mainData.SetBoolean("InSkill", false);
            }
            return true;
        }
    }
}
