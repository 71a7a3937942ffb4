namespace ETHotfix
{
    /// <summary>
    /// 命运竞技场: the arena's robots, named by the rank they stand at. Partial: the arena's timer,
    /// cup days and robot teams are still to be written (their callers name CreateTimer, CanCreateCup,
    /// GetCupSeasonRound and GetRandomRobot).
    /// </summary>
    public partial class DestinyArenaConfig
    {
        // Guessed from the callers: a robot's guid is this prefix and its rank; the plain "robot"
        // of older records is not one (the callers test it apart).
        private const string RobotGuidPrefix = "robot_";

        public static string BuildDestinyArenaRobotGuid(int rank)
        {
            return RobotGuidPrefix + rank;
        }

        public static bool IsDestinyArenaRobotGuid(string guid)
        {
            return TryGetDestinyArenaRobotRank(guid, out _);
        }

        public static bool TryGetDestinyArenaRobotRank(string guid, out int rank)
        {
            rank = 0;
            return guid != null && guid.StartsWith(RobotGuidPrefix, System.StringComparison.Ordinal)
                    && int.TryParse(guid.Substring(RobotGuidPrefix.Length), out rank) && rank > 0;
        }
    }
}
