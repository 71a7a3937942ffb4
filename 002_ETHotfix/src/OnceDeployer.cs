/*
 * Runs an immediate skill by overriding only OnInvoke. It stops if the battle field or release is
 * unusable, plays the release view, then runs the inherited DoInvoke with no lock targets and
 * returns its result.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 立即生效技能部署 CommonAtkLock、CommonAtkNoLock、ActiveSkillLock、ActiveSkillNoLock
    /// </summary>
    public class OnceDeployer : SkillDeployer
    {
        // 只目标技能执行结果
        protected override async ETTask<bool> OnInvoke(long releaseID)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            // 播报准备状态
            SingleComponent<SkillHelper>.Instance.PlayReleaseView(SkillData);

            var ret = await DoInvoke(releaseID, null, null);
            if (!ret)
            {
                return false;
            }

            return true;
        }
    }

}
