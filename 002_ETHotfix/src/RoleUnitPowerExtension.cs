using ETModel;

namespace ETHotfix
{
    public static class RoleUnitPowerExtension
    {
        /// <summary>
        /// A unit's power as the role's teams count it: its kept Power.
        /// </summary>
        public static long GetUnitPower(this Role self, UnitEns unit)
        {
            return unit.Power;
        }
    }
}
