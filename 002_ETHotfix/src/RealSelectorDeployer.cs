/*
 * Ignores the lock targets and resolves the whole target set at impact time through
 * ImpactTargetsArray, passing its success flag back.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 真实计算目标技能部署 在ShootObject之后部署此种类型
    /// </summary>
    public class RealSelectorDeployer : SkillDeployer
    {
        protected override async ETTask<bool> DoInvoke(long releaseID, SubUnit lockTarget, LongArray lockTargets)
        {
            var ret = await ImpactTargetsArray(releaseID);
            if (!ret)
            {
                return false;
            }

            return true;
        }
    }

}
