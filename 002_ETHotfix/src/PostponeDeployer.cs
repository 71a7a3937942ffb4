/*
 * Handles a delayed multi-shot skill. DoInvoke fires up to ShootCount shots, selecting targets
 * again on each pass and walking the list. It starts each impact without awaiting it and waits
 * ShootInterval between shots. It writes the shot index and whether shots landed on different
 * units into the release data. Each impact started this way holds an extra reference on the
 * release while it runs.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 延迟技能 PassivityLock、PassivityNoLock、CounterActiveLock、CounterActiveNoLock
    /// </summary>
    public class PostponeDeployer : SkillDeployer
    {
        protected override async ETTask<bool> OnInvoke(long releaseID)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            //播报准备状态
            SingleComponent<SkillHelper>.Instance.PlayReleaseView(SkillData);

            var ret = await DoInvoke(releaseID, null, null);
            if (!ret)
            {
                return false;
            }

            return true;
        }

        protected override async ETTask<bool> DoInvoke(long releaseID, SubUnit lockTarget, LongArray lockTargets)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var releaseData = BattleField.SkillRelease.Get(releaseID);
            var skillData = releaseData.Query<SkillData>("SkillData");
            var timer = skillData.BattleField.FrameTimer;

            int count = 0;
            // ShootCount is the total number of shots across all passes.
            int skillCount = skillData.Config.ShootCount;
            Fix64 inteval = skillData.Config.ShootInterval;

            long firstId = 0;
            releaseData.SetInt("MaxAtkIndex", skillCount);
            while (count < skillCount)
            {
                // 每次循环需要重新看谁是第一个够不着的目标，因为目标可能会移动
                var array = GetSelectTargets(releaseID);
                // No targets ends the shooting; the null-conditional call disposes an empty array.
                if (array == null || array.Length == 0)
                {
                    array?.Dispose();
                    break;
                }

                // j moves on only past dead or missing units. A living target stays at j, so later
                // shots keep hitting the first living unit in the list until it dies or the shot
                // total is reached. With ShootCount 3 and a target that survives, all three shots
                // hit it.
                for (int j = 0; j < array.Length;)
                {
                    if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
                    {
                        array.Dispose();
                        return false;
                    }

                    var id = array[j];
                    var target = BattleField.GetUnit(id);
                    if (target == null || target.IsDie)
                    {
                        j++;
                        continue;
                    }

                    // firstId holds the first unit hit; any later shot at a different unit sets
                    // NoSameTarget.
                    if (firstId == 0)
                    {
                        firstId = id;
                    }
                    else
                    {
                        if (firstId != id)
                        {
                            releaseData.SetBoolean("NoSameTarget", true);
                        }
                    }

                    // AtkIndex counts from 1, so the third shot writes 3.
                    releaseData.SetInt("AtkIndex", count + 1);

                    // 执行命中行为
                    DoImpace(releaseID, target).Coroutine();

                    count++;
                    if (count >= skillCount)
                    {
                        break;
                    }

                    // 发射间隔
                    if (inteval > 0)
                    {
                        await timer.WaitAsync(inteval.MicroSec());
                    }
                }

                array.Dispose();
                array = null;
            }

            // 近战目标内执行完了都没找到的情况
            if (UnAvailable(releaseID))
            {
                return false;
            }

            // 执行完需要置为技能总数，因为有可能目标会被打死导致所有计数未达最大值 也更改为这个,因为有播战报不完整错误
            releaseData.SetInt("AtkIndex", skillCount);

            return true;
        }

        private async ETTask DoImpace(long releaseID, SubUnit target)
        {
            // 这里需要增加引用防止被回收掉
            BattleField.SkillRelease.RefRetain(releaseID);
            await ImpactTarget(releaseID, target);

            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }

            BattleField.SkillRelease.RefRelease(releaseID);
        }
    }

}
