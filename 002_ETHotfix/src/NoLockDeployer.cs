/*
 * Drops any previously locked single target and target array, disposing the array, then releases
 * the skill with no lock.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 不锁定目标技能部署
    /// </summary>
    public class NoLockDeployer : SkillDeployer
    {
        public override void OnReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
        {
            m_Target = null;
            if (m_Targets != null)
            {
                m_Targets.Dispose();
                m_Targets = null;
            }
            ReleaseSkill(releasePos, inSelf, isNormal, mainID);
        }
    }

}
