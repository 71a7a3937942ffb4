/*
 * Handles an area skill that fires without locking a target. OnInvoke stops if the battle field is
 * gone or the release is unusable, plays the release view, then runs DoInvoke. DoInvoke hands the
 * whole target set to ImpactTargetsArray and passes its success flag back.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 区域更新技能部署
    /// 属于范围类技能不锁敌部署
    /// </summary>
    public class AreaUpdateDeployer : SkillDeployer
    {
        protected override async ETTask<bool> OnInvoke(long releaseID)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            // 播报准备状态
            SingleComponent<SkillHelper>.Instance.PlayReleaseView(SkillData);

            // The lock arguments are null because DoInvoke here ignores them and resolves its
            // targets itself.
            var ret = await DoInvoke(releaseID, null, null);
            if (!ret)
            {
                return false;
            }

            return true;
        }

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
