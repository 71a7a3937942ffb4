/*
 * Plays a skill animation chosen by site (Skill2 at site 2, otherwise Skill3) and fires the
 * TargetPos trigger at the configured attack moment. It then waits out the rest of the animation
 * and returns the unit to Idle with custom AI switched back.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 黑龙-动作2
    /// </summary>
    public class C3103402Impact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            if (target == null || target.IsDie)
            {
                return true;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            string motion;
            if (target.UnitData.Site == 2)
            {
                motion = SpineMotion.Skill2;
            }
            else
            {
                motion = SpineMotion.Skill3;
            }

            target.RefreshCustomeAI(true);
            target.SpineBone?.Play(motion, 1, null, false, false);

            // The animation length is split at AtkAnimTime. For example, a 1.5 animation with
            // AtkAnimTime 0.5 waits 0.5, triggers, then waits the remaining 1.0; with AtkAnimTime
            // 0 it triggers at once and waits the full length.
            Fix64 time = (Fix64)target.GetAnimTime(motion);
            Fix64 atkTime = skillData.Config.AtkAnimTime;

            if (atkTime > 0)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(atkTime.MicroSec());

                // Each wait is followed by a release check, and a false return skips the Idle and
                // AI reset.
                if (battleField.UnAvailableSkill(releaseID))
                {
                    return false;
                }

                time -= atkTime;
            }
             
            //播放攻击特效
            skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.TargetPos, skillData.ReleaseID, target);

            if (time > 0)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(time.MicroSec());

                if (battleField.UnAvailableSkill(releaseID))
                {
                    return false;
                }
            }

            target.SetUnitState(UnitState.Idle);

            target.RefreshCustomeAI(false);

            await ETTask.CompletedTask;

            return true;
        }
    }
}
