/*
 * Applies a magic-circle delay per target: Execute can skip repeats, and PlayEffect waits for the
 * skill's MagicTime when waiting is enabled. The array-level magic impacts call PlayEffect after
 * setting WaitEffect on the release.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 魔法阵每次效果
    /// </summary>
    public class MagicEffectTargetImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null target returns false rather than true.
            if (battleField.UnAvailableSkill(releaseID) || target == null) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            bool isFirstEffect = skillData.Other.QueryBoolean("IsFirstEffect");
            if (isFirstEffect)
            {
                int wave = releaseData.QueryInt("Wave");
                int atkIndex = releaseData.QueryInt("AtkIndex");
                int invokeIndex = releaseData.QueryInt("InvokeIndex");
                // With IsFirstEffect set, only the first wave, attack and invocation play the
                // effect; any counter above 1 skips it but still succeeds.
                if (wave > 1 || atkIndex > 1 || invokeIndex > 1) { return true; }//后续波次、次数
            }

            await PlayEffect(releaseData);
            await ETTask.CompletedTask;
            return true;
        }

        public async ETTask PlayEffect(DData releaseData)
        {
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix64 waitTime = skillData.Config.MagicTime != Fix64.zero ? skillData.Config.MagicTime : Fix64.zero;
            // Waiting can be enabled either on the release or on the skill.
            bool isWaitEffect = releaseData.QueryBoolean("WaitEffect") || skillData.Other.QueryBoolean("WaitEffect");
            // Magnitudes up to 0.05 are ignored. A negative MagicTime waits its absolute value, so
            // -0.5 waits 0.5.
            if (isWaitEffect && 
                Fix64.Abs(waitTime) > 0.05f && 
                waitTime != Fix64.zero)
            {
                #region 伤害等待
                if (waitTime < Fix64.zero) { waitTime = -waitTime; }
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(waitTime));
                #endregion
            }
        }
    }
}
