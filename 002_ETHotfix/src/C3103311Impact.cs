/*
 * Plays one melee swing for the target unit and deals its damage at the animation's attack point.
 * Every fourth attack count, or whenever HardNormalAtk is set, the swing is hard; otherwise it is
 * normal. Normal animations come from a shuffled list stored in the release data under
 * NormalAtkAnims, so their order is fixed once per release. On multiples of eight without the hard
 * flag, an Idle2 animation follows, after which the attack timer is set to 100. The method waits
 * for the attack point and then for the rest of the animation, checking the release after each
 * wait.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 格斗：半成品
    /// </summary>
    public class C3103311Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            DData releaseData = skillData.GetReleaseData();

            // AtkNums modulo 4 picks the swing. 0 is hard, and 1 to 3 map to list slots 0 to 2
            // after the decrement below. For example, 6 gives 2, which plays the second stored
            // animation.
            int normalAtkIndex = target.BattleData.AtkNums % 4;
            bool hardAtk = target.BattleData.ExistKey("HardNormalAtk");

            bool isHard = (normalAtkIndex == 0) || hardAtk;
            // A multiple of 8 is also a multiple of 4, so a sleep swing is always a hard swing.
            // Setting HardNormalAtk turns sleep off.
            bool isSleep = (target.BattleData.AtkNums % 8 == 0) && (!hardAtk);

            string animName;
            if (isHard)
            {
                // The number after Skill comes from the fight's own random source, not a shared
                // one.
                animName = "Skill" + (target.BattleField.BattleInfo.FightRandom.Next(3) + 1);
                SingleComponent<AudioComponent>.Instance.PlaySound(5001, battleField.BattleId);
            }
            else
            {
                normalAtkIndex--;
                List<string> normalAtkAnims = releaseData.QueryStringList("NormalAtkAnims");
                if (normalAtkAnims == null || normalAtkAnims.Count == 0)
                {
                    normalAtkAnims = new List<string>();
                    normalAtkAnims.Add("Attack");
                    normalAtkAnims.Add("Attack2");
                    normalAtkAnims.Add("Attack3");
                    // Shuffled with the fight random source and stored, so later swings in this
                    // release reuse the same order.
                    ListHelper.SortRandom(normalAtkAnims, target.BattleField.BattleInfo.FightRandom);
                    releaseData.Set("NormalAtkAnims", normalAtkAnims);   //保存到自定义数据中
                }
                // Falls back to Attack if the stored list is shorter than the index.
                animName = normalAtkIndex < normalAtkAnims.Count ? normalAtkAnims[normalAtkIndex] : "Attack";
                SingleComponent<AudioComponent>.Instance.PlaySound(1053, battleField.BattleId);
            }

            target.SetUnitState(UnitState.Attack, null, false);

            // The same speed drives both the playback and the remaining-time calculation below.
            Fix64 motionSpeed = target.GetAtkMotionSpeed(animName);
            target.SpineBone?.Play(animName, motionSpeed.flt_value, () =>
            {
                if (!target.IsDie)
                {
                    if (isSleep)
                    {
                        target.SpineBone?.Play("Idle2", 1f, () =>
                        {
                            if (target.AtkComponent != null)
                            {
                                target.AtkComponent.PassTime = Fix64.hundred;
                            }
                            target.SetUnitState(UnitState.Idle);
                        }, false);
                    }
                    else
                    {
                        target.SetUnitState(UnitState.Idle);
                    }
                }
            }, false);

            Fix64 atkPointTime = target.RefData.AtkAnimTime;
            // The attack point is waited unscaled, while the animation length is divided by the
            // speed. For example, 1.2 / 1.5 - 0.3 = 0.5. At zero or less the second wait is
            // skipped.
            Fix64 remainTime = target.GetAnimTime(animName) / motionSpeed - atkPointTime;

            await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(atkPointTime));
            if (battleField.UnAvailableSkill(releaseID))//再次检查
                return false;
            // The enemy is looked up at the attack point, not when the swing starts.
            long enemyId = battleField.FightComponent.GetEnemyUnitId(target.Id, false);
            SubUnit enemy = skillData.BattleField.GetUnit(enemyId);
            if(enemy != null && !enemy.IsDie)
                target.DoMeleeAttack(enemy, (isHard ? skillData.OtherValue : skillData.DamagePercent) / Fix64.hundred, 1, false);

            if (remainTime > 0)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(remainTime));
                if (battleField.UnAvailableSkill(releaseID))//再次检查
                    return false;
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
