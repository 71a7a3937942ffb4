/*
 * Returns a destiny arena opponent's profile and three defence teams. Robot guids are looked up on
 * the zone server. Any other guid is treated as a player, whose figure, legion and teams
 * DestinyArena1 to DestinyArena3 are read through Api.Player.
 */
using ETModel;
using static ETHotfix.Api;

namespace ETHotfix
{

	public class CMD_DESTINYARENA_GET_PLAYER_INFO : LegionCommand
	{
		public override ushort GetMsgID() => 9467;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			string enemyGuid = args.QueryString("enemy");
			if (DestinyArenaConfig.IsDestinyArenaRobotGuid(enemyGuid))
			{
				DData ret = await Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_GET_PLAYER_INFO, new DData("enemy", enemyGuid));
				// If the zone call fails, the client still gets a minimal robot entry with a
				// default icon instead of an error.
				return ErrType.IsSuccess(ret) ? ret : new DData("isRobot", true, "icon", 30037);
			}

			DData result = new DData("isRobot", false);

			DData roleInfo = await Api.Player.GetRoleInfoAsync(enemyGuid, 0);
			DData basic = roleInfo?.QueryData("Basic");
			DData figure = basic?.QueryData("figure");
			// The short figure keys are renamed for the client. When the role info or figure is
			// missing, the reply keeps only isRobot false.
			if (figure != null)
			{
				result.SetString("name", figure.QueryString("n"));
				result.SetInt("icon", figure.QueryInt("ic"));
				result.SetInt("frame", figure.QueryInt("hf"));
				result.SetInt("title", figure.QueryInt("tl"));
				result.SetInt("lv", figure.QueryInt("lv"));
				result.SetLong("power", figure.QueryLong("mpw"));
				result.SetInt("dist", figure.QueryInt("dist"));
			}

			DData legion = basic?.QueryData("legion");
			if (legion != null) result.Set("legion", legion);

			// The three team reads run one after another and are stored as p1 to p3, whatever they
			// return.
			DData team1 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.DestinyArena1);
			DData team2 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.DestinyArena2);
			DData team3 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.DestinyArena3);
			result.Set("p1", team1);
			result.Set("p2", team2);
			result.Set("p3", team3);

			return result;
		}
	}

}
