/*
 * Executes the target after a delay of Config.SummonTime. If its HP percent is at or below
 * Config.OtherValue, it takes a huge fixed damage; otherwise the regular Damage impact runs on it.
 * The release is retained across the delay and released at the end of the delayed callback.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 处刑
    /// </summary>
    public class C3101401Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)//判断目标是否存在
                return true;
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            battleField.SkillRelease.RefRetain(releaseID);
            skillData.BattleField.FrameTimer.Delay(FixHelper.MicroSec(skillData.Config.SummonTime), () =>
            {
                if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                    return;
                if (!target.IsDie)
                {
                    // HpPercent is a fraction, so it is scaled to a percent. For example, 0.18
                    // gives 18, which passes a threshold of 20.
                    if(target.HpPercent*100 <= skillData.Config.OtherValue)
                    {
                        // For the execution, the die hook just runs the action it is given. The
                        // hook is removed again if the damage did not kill the target.
                        target.SpineBone.DieAction = (unit, action) =>
                        {
                            if (action != null)
                            {
                                action();
                            }
                        };

                        target.Damage(999999999, false, skillData.UnitIID, releaseID);

                        if(!target.IsDie)
                            target.SpineBone.DieAction = null;
                    }
                    else
                    {
                        // A living target above the threshold gets the regular Damage impact on
                        // this same release instead.
                        var skill = SkillDeployerFactory.CreateImpact("Damage");//伤害效果脚本
                        skill.DoTarget(battleField, releaseID, target).Coroutine();
                    }
                }
                battleField.SkillRelease.RefRelease(releaseID);
            });
            await ETTask.CompletedTask;
            return true;
        }
    }
}
