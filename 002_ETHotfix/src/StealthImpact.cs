/*
 * Puts the target into stealth through its UnitStealthComponent and awaits EnterStealth.
 */
using ETModel;

namespace ETHotfix
{
    public class StealthImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) return false;

            // The component is created on first use and reused by later calls on the same unit.
            UnitStealthComponent stealthComponent = target.Logic.GetComponent<UnitStealthComponent>();
            if (stealthComponent == null)
            {
                stealthComponent = target.Logic.AddComponent<UnitStealthComponent>();
            }

            await stealthComponent.EnterStealth();

            await ETTask.CompletedTask;
            return true;
        }
    }
}
