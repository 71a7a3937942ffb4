/*
 * Handles a chain strike. DoInvoke re-selects targets on each pass and hits them one at a time,
 * each hit waiting out the travel time from the previous hit point, and no unit is struck twice.
 * Kills can lengthen the chain. After the last hit it pauses, plays the "Skill2" follow-through
 * animation if the unit has one, and returns the unit to Idle.
 */
using ETModel;
using System;
using System.Linq;

namespace ETHotfix
{
    /// <summary>
    /// 链击部署
    /// </summary>
    public class LinkDeployer : SkillDeployer
    {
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

        protected override async ETTask<bool> DoInvoke(long releaseID, SubUnit lockTarget, LongArray lockTargets)
        {
            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var releaseData = BattleField.SkillRelease.Get(releaseID);
            var skillData = releaseData.Query<SkillData>("SkillData");

            // count is the number of completed hits across all selection passes.
            int count = 0;
            // 双方的偏折值
            Fix3 startPos = skillData.Position + skillData.Unit.UnitData.ArrowOffset;
            int skillCount = skillData.SkillCount;

            // 根据击杀增加链击数量
            int killAdd = skillData.Other.QueryInt("KillAddLink");
            Fix64 killDamage = skillData.Other.QueryFix64("KillAddDamage");
            // 击杀可以增加目标数量
            int maxCount = skillCount;
            // Room for the base chain plus every possible kill bonus; for example, SkillCount 3
            // and KillAddLink 2 give room for 5 ids.
            LongArray records = LongArray.Create(maxCount + killAdd);
            while (count < maxCount)
            {
                // 每次链击需要存储最大值,每次链击都需要重新找目标
                var array = GetSelectTargets(releaseID);
                if (array == null)
                {
                    break;
                }

                bool exist = false;
                for (int j = 0; j < array.Length; j++)
                {
                    var id = array[j];
                    var target = BattleField.GetUnit(id);
                    // records keeps a unit from being hit twice in one chain.
                    if (target != null && !target.IsDie && !records.Contains(id))
                    {
                        var endPos = target.CenterPos;

                        // 计算命中目标的时间
                        Fix64 time = BulletFactory.LineTime(startPos, endPos, skillData.Config.ShootSpeed);

                        // 执行命中行为
                        await skillData.BattleField.FrameTimer.WaitAsync(time.MicroSec());

                        startPos = endPos;
                        exist = true;
                        records.Add(id);
                        var ret = await ImpactTarget(releaseID, target);
                        // Leaves only this pass, without counting this hit; exist is already true,
                        // so the outer loop may select again.
                        if (!ret || BattleField == null || BattleField.UnAvailableSkill(releaseID))
                        {
                            break;
                        }

                        // 击杀可以增加链击数
                        if (target.IsDie && killAdd > 0)
                        {
                            maxCount++;
                            killAdd--;
                        }

                        if (skillData.Config.ShootInterval > 0)
                        {
                            Fix64 inteval = skillData.Config.ShootInterval;

                            // 打击次数小于等于1，则发射一个数量即结束
                            if (skillData.Config.ShootCount <= 1)
                            {
                                await skillData.BattleField.FrameTimer.WaitAsync(inteval.MicroSec());
                            }
                            else if (count > 0)
                            {
                                //随机还是都出还是所有子弹间隔基本相同
                                await skillData.BattleField.FrameTimer.WaitAsync(skillData.Unit.Random.Next(inteval).MicroSec());
                            }

                            if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
                            {
                                break;
                            }
                        }

                        count++;
                        // Because this check comes first, the kill damage below is applied only
                        // when a kill bonus has raised maxCount above SkillCount.
                        if (count >= maxCount)
                        {
                            break;
                        }

                        // 修改击杀额外伤害
                        if (count == skillCount && killDamage > 0)
                        {
                            releaseData.SetFix64("ReleaseDamage", killDamage);
                        }
                    }
                }

                array.Dispose();
                array = null;

                // A pass that found no new living target ends the chain, so the loop cannot run
                // forever.
                if (!exist)
                {
                    break;
                }
            }

            records.Dispose();

            // 注意技能可能执行完自己被打死 需要判空 ，如 普攻前防御准备技能或者反击技能导致自己被打死
            if (BattleField != null && !skillData.BattleField.UnAvailableSkill(releaseID))
            {
                // 技能发射结束停顿0.1秒 保证子弹全部飞入目标，并且技能计时归0，避免子弹飞不到
                await BattleField.FrameTimer.WaitAsync(100);
            }

            // 生物死亡又刷新了站立可能这里是多余的，先这样
            if (BattleField != null && !BattleField.UnAvailableSkill(releaseID))
            {
                // 播放收势事件
                float time = skillData.Unit.GetAnimTime("Skill2");
                // A time of zero or less skips both the animation and its wait.
                if (time > 0)
                {
                    // 统一攻击表现延迟
                    skillData.Unit.SpineBone?.Play("Skill2");
                    await BattleField.FrameTimer.WaitAsync(time.MicroSec());
                    if (BattleField == null || BattleField.UnAvailableSkill(releaseID))
                    {
                        return false;
                    }
                }

                // 技能完成需要回归站立状态
                skillData.Unit.SetUnitState(UnitState.Idle);
            }

            return true;
        }
    }

}
