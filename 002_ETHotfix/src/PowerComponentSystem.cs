/*
 * Points PowerModifiableValue's two static change callbacks at team-based power handling. Both
 * Awake and Load set them, so they are assigned again whenever the load system runs. A whole-role
 * change sets max power from the team total, and a unit change is forwarded to the team for that
 * unit id.
 */
using ETModel;

// 用于相关战力组件功能的实现逻辑
namespace ETHotfix
{
    [ObjectSystem]
    public class PowerComponentLoadSystem : LoadSystem<PowerComponent>
    {
        public override void Load(PowerComponent self)
        {
            PowerComponentSystem.Load(self);
        }
    }

    /// <summary>
    /// 战力组件实现
    /// </summary>
    public static class PowerComponentSystem
    {
        public static void Awake(this PowerComponent self)
        {
            PowerModifiableValue.s_ChangeAction = ChainPower;
            PowerModifiableValue.s_ChangeUnitAction = ChainUnitPower;
		}

        public static void Load(this PowerComponent self)
        {
            PowerModifiableValue.s_ChangeAction = ChainPower;
            PowerModifiableValue.s_ChangeUnitAction = ChainUnitPower;
        }

        static void ChainPower(Role role)
        {
            // Max power comes from the team's total power, not from any single unit's value.
            role.SetMaxPower(role.Team.TotalPower.Power);
        }

        static void ChainUnitPower(Role role, long unitIID)
        {
            role.Team.ChainUnitPower(unitIID);
        }
    }
}
