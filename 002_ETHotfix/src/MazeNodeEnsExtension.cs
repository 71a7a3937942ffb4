using ETModel;

namespace ETHotfix
{
    public static class MazeNodeEnsExtension
    {
        /// <summary>
        /// A copy of the maze node's enemy team (its team in MatchTeamComponent) for the battle,
        /// played as a robot, as the abyss teams are (AbyssInfoExtension.GetTeamDb); null when the
        /// team is gone.
        /// </summary>
        public static DData GetTeamDb(this MazeNodeEns self)
        {
            DData realTeam = SingleComponent<MatchTeamComponent>.Instance.GetTeam(self.TeamIndex);
            if (realTeam == null || realTeam.Count <= 0)
            {
                return null;
            }
            DData team = new DData();
            DDataHelper.CopyEx(team, realTeam);
            team.SetBoolean("IsRobot", true);
            return team;
        }
    }
}
