using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Whether a unit is put in a team.
    /// </summary>
    public static class UnitEnsTeamExtension
    {
        /// <summary>
        /// 是否上阵: whether any of the role's teams holds the unit.
        /// </summary>
        public static bool IsInTeam(this UnitEns self)
        {
            foreach (TeamEns team in self.Domain.Teams.Values)
            {
                if (team.HasUnit(self.IID))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
