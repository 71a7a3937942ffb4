using ETModel;

namespace ETHotfix
{
    public static partial class MazeInfoExtension
    {
        /// <summary>
        /// The maze team's rule: a unit fallen in the maze (its HpP in the maze's PlayerData at 0 or
        /// below, as CMD_MAZE_REVIVE counts the fallen) can't go up until revived. Other teams have
        /// no maze rule (null). The error key is a guess.
        /// </summary>
        public static string CheckTeamRule(this MazeInfo self, int teamNo, int slot, UnitEns unit, TeamEns team)
        {
            if (teamNo != (int)TeamType.Maze)
            {
                return null;
            }
            DData character = self.PlayerData?.QueryData(unit.IID.ToString());
            if (character != null && character.QueryFix64("HpP") <= 0)
            {
                return "Maze_Unit_Die";
            }
            return null;
        }
    }
}
