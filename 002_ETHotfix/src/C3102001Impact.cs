/*
 * Adds the skill's buff to a target only if it is alive, is a guard and stands on floor 2 or
 * lower. Any other target ends the effect with true and no buff.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 漆毒
    /// </summary>
    public class C3102001Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            if (target == null || target.IsDie || !target.IsGuard || target.UnitData.Floor > 2)//判断目标是否存在
                return true;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            //下面是技能的效果，根据技能的类型自己进行扩展
            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
