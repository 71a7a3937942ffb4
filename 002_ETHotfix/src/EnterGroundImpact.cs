/*
 * Puts the target into the ground state through its UnitGroundComponent, adding the component on
 * first use, and waits for EnterGround to finish before reporting success.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位进入地面状态
    /// </summary>
    public class EnterGroundImpact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var groundComponent = target.Logic.GetComponent<UnitGroundComponent>();
            if (groundComponent == null)
            {
                groundComponent = target.Logic.AddComponent<UnitGroundComponent>();
            }

            await groundComponent.EnterGround();

            await ETTask.CompletedTask;
            return true;
        }
    }
}
