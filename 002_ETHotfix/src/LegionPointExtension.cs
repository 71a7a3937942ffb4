using ETModel;

namespace ETHotfix
{
    public static class LegionPointExtension
    {
        /// <summary>
        /// The robot team that defends a robot stronghold, of the stronghold's power.
        /// </summary>
        public static DData GetRandomRobot(this LegionPoint self, TeamType teamType)
        {
            return self.Guid.GetRandomRobot(self.Power, teamType);
        }

        /// <summary>
        /// A robot's team drawn from the stronghold's guid (the same team each time), brought to the
        /// power given. Its strength before that is guessed, as the area god fall's robots: castle
        /// level 80, units 255, quality 5.
        /// </summary>
        public static DData GetRandomRobot(this string guid, long power, TeamType teamType)
        {
            DData robot = SingleComponent<SlotHelper>.Instance.BuildRobotTeam(RadixHelper.UID(guid), (int) teamType, 80, 255, 5, null);
            DData team = robot.QueryData("team");
            if (power > 0 && team != null) TeamData.GetTempTeamPower2Target(team, power);
            return robot;
        }
    }
}
