/*
 * Stops the target from releasing skills and from cooling down for LastTime, then restores both.
 * Execute raises two BattleData counters and starts DoTask without awaiting it. DoTask holds a
 * reference on the release and waits. If the wait succeeded, it runs the ResetCd impact, then
 * lowers the counters while the target is alive.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 霰弹攻击
    /// </summary>
    public class C3101301Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)//判断目标是否存在
                return true;
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            long unitId = target.Id;
            // These are counters, so overlapping effects stack. Each increment here is lowered
            // once by DoTask when the target is still alive after the wait.
            target.UnitData.BattleData.CantRelease ++;
            target.UnitData.BattleData.CantCooldown ++;
            DoTask(battleField, skillData, unitId, releaseID).Coroutine();

            await ETTask.CompletedTask;
            return true;
        }
        private async ETTask DoTask(BaseBattleField battleField, SkillData skillData, long id, long releaseID)
        {
            battleField.SkillRelease.RefRetain(releaseID);
            //下面是技能的效果，根据技能的类型自己进行扩展
            bool success = await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(skillData.LastTime));
            SubUnit target = battleField.GetUnit(id, false);
            if(target != null && !target.IsDie)
            {
                if(success == true)
                {
                    //重新计算cd
                    var skill = SkillDeployerFactory.CreateImpact("ResetCd");
                    skill?.DoTarget(battleField, releaseID, target).Coroutine();
                }
                target.UnitData.BattleData.CantRelease --;
                target.UnitData.BattleData.CantCooldown --;
            }
            // Matches the RefRetain at the start of DoTask on every path through it.
            battleField.SkillRelease.RefRelease(releaseID);
        }
    }
}
