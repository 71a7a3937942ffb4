/*
 * Restarts the target's main skill by calling ResetTime(0, true) on it and clearing its IsRelease
 * flag; a target without a main skill, like a dead or missing one, is left unchanged and the
 * effect still returns true.
 */
using ETModel;
using System;
namespace ETHotfix
{
    /// <summary>
    /// 原子涌动
    /// </summary>
    public class C3101901Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            if (target == null || target.IsDie)//判断目标是否存在
                return true;
            //写这个效果的初衷是为了应对神经教官X的（7）技能//
            SkillData targetSkill = target.SkillComponent.MainSkill;

            if (targetSkill != null)
            {
                targetSkill.ResetTime(0, true);
                targetSkill.IsRelease = false;
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
