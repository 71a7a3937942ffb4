using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's main team kept fightable after units leave it.
    /// </summary>
    public static class RoleTeamUpExtension
    {
        // The team's first hero slot (RoleSystem.CreateUnits puts the first hero there).
        private const int FirstSlot = 101;

        /// <summary>
        /// 检查编队首个位置是否为空: when the main team's first hero slot is empty (its hero was dismissed,
        /// used up or rolled back), the first of the role's heroes in level order that is not in the team
        /// takes it (guessed: the plainest fill the callers' comment shows).
        /// </summary>
        public static void TeamUpWhenEmpty(this Role self)
        {
            TeamEns team = self.GetTeam();
            if (team == null || team.GetUnit(FirstSlot) != null)
            {
                return;
            }
            foreach (UnitEns unit in self.UnitContainer.GetSortUnitsByUnitType(UnitType.Hero))
            {
                if (!team.HasUnit(unit.IID))
                {
                    team.UnitUp(FirstSlot, unit);
                    return;
                }
            }
        }
    }
}
