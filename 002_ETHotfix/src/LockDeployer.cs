/*
 * Handles a skill that locks its targets. Before releasing, it drops any earlier lock, stores the
 * skill position in the release data and selects targets. The targets are locked and the skill
 * released only when the selection has enough entries; otherwise nothing is released.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// NormalPkrAcp  普攻或物理AC系部署
    /// NormalPkrOth  普攻或物理其他技能
    /// NormalMagicAcp  魔法AC系部署
    /// NormalMagicOth  魔法其他部署
    /// </summary>
    public class LockDeployer : SkillDeployer
    {
        public override void OnReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
        {
            m_Target = null;
            if (m_Targets != null)
            {
                m_Targets.Dispose();
                m_Targets = null;
            }

            var releaseData = SkillData.GetReleaseData();
            releaseData.Set("Position", SkillData.GetPosition());

            bool targetResult = false;
            // lockNum is the minimum target count, so with 1 any non-empty selection is enough.
            int lockNum = 1;
            LongArray targets = SkillData.Deployer.GetSelectTargets(SkillData.ReleaseID);
            if (targets != null)
            {
                // 先判断普通选中目标是否满足条件，不可以将IsSatisfyRequire放在GetSkillTargetsRange中
                // 因为这里包含命中随机间的浮动值，但是选中目标验证条件不需要浮动，所以后续验证不通过继续随机
                if (targets.Length >= lockNum)
                {
                    targetResult = true;
                    // The array goes to LockTargets and is not disposed here; only a selection
                    // that is too short is disposed.
                    LockTargets(targets);
                }
                else
                {
                    targets.Dispose();
                }
            }

            if (targetResult)
            {
                ReleaseSkill(releasePos, inSelf, isNormal, mainID);
            }
        }

    }

}
