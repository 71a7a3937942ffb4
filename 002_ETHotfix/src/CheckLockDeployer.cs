/*
 * Checks the targets stored on a release again just before deploying. The single target and each
 * entry of the target list must still satisfy the skill's requirements. Otherwise the release
 * reference is dropped and nothing deploys.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 出手再次检查需要找目标部署
    /// </summary>
    public class CheckLockDeployer : SkillDeployer
    {
        public override void DeploySkill(long releaseID, bool isCustom = true)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }

            var releaseData = BattleField.SkillRelease.Get(releaseID);
            var target = BattleField.GetUnit(releaseData.QueryLong("SkillTarget"));
            var targets = releaseData.Query<LongArray>("SkillTargets");

            bool exist = true;
            // A missing single target is not a failure here; only an existing target that fails
            // IsSatisfyRequire is.
            if (target != null && !SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(SkillData, target))
            {
                exist = false;
            }

            if (targets != null)
            {
                for (int i = 0; i < targets.Length; i++)
                {
                    var tmpTarget = BattleField.GetUnit(targets[i]);
                    // 释放也有可能会被其它技能打死，同样也需要置为0
                    if (tmpTarget == null)
                    {
                        // A unit that is gone is zeroed in place in the stored array instead of
                        // failing the check.
                        targets[i] = 0;
                        continue;
                    }

                    if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(SkillData, tmpTarget))
                    {
                        // One entry that fails the requirement is enough to refresh the release,
                        // so the scan stops there.
                        exist = false;
                        break;
                    }
                }
            }

            // 原有的释放目标已经不存在了，则需要刷新
            if (!exist)
            {
                BattleField.SkillRelease.RefRelease(releaseID);
                return;
            }

            base.DeploySkill(releaseID);
        }

    }

}
