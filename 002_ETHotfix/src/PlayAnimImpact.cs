/*
 * Plays the caster's attack animation on the first wave and invocation and waits out its wind-up.
 * Later waves or invocations return at once.
 */
using ETModel;

namespace ETHotfix
{
    public class PlayAnimImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            int wave = releaseData.QueryInt("Wave");
            int invokeIndex = releaseData.QueryInt("InvokeIndex");
            if (wave > 1 || invokeIndex > 1) { return true; }//播放出手动作。//后续波次、次数

            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            // A positive AttackAnim is cast to a UnitState; otherwise the Skill state is used.
            UnitState animState = (UnitState)(skillData.Config.AttackAnim > 0 ? skillData.Config.AttackAnim : (int)UnitState.Skill);
            string animName = skillData.Unit.SetUnitState(animState);
            Fix64 invokeTime = skillData.Config.AtkAnimTime;
            // A zero AtkAnimTime falls back to the length of the animation just set, and a
            // negative value skips the wait.
            if (invokeTime == Fix64.zero) { invokeTime = skillData.Unit.GetAnimTime(animName); }
            if (invokeTime > Fix64.zero) //等待动画前摇
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(invokeTime));
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
