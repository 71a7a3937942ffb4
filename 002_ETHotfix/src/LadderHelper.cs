using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 竞技场: the ladder's robot opponents.
	/// </summary>
	public class LadderHelper : SingleComponent<LadderHelper>
	{
		/// <summary>
		/// The robot's team for a ladder battle of the player, the same each time for that robot
		/// (actorId): castle at the role's level, units at its ladder team's mean level (at least 1),
		/// orange (quality 5, a guess as the other plays' robots); its ActorId and IsRobot as a loaded player's team.
		/// </summary>
		public DData GenerateRobot(Player player, long actorId)
		{
			Role role = player.Role;
			int unitLevel = Math.Max(1, role.Teams.Get(TeamType.LadderTeam)?.GetAverageLevel() ?? 0);
			DData robot = SingleComponent<SlotHelper>.Instance.BuildRobotTeam(actorId, (int)TeamType.LadderTeam, role.Level, unitLevel, 5, null);
			// The robot's actor id, under the key a player's team carries it (GetTeamDb), which the balance checks.
			robot.SetLong("ActorId", actorId);
			robot.SetBoolean("IsRobot", true);
			return robot;
		}
	}
}
