/*
 * Handles destiny arena requests, each gated by unlock 165. Apart from the one-time team setup,
 * every handler sends the role's Guid to the zone server through Api.Zone.SendZone, tagged with
 * the DestinyArenaComponent version, and returns the zone's reply. Only the battle list and battle
 * info handlers also change local state: one stores the version, the other registers a battle.
 */
using System;
using ETModel;




namespace ETHotfix
{
	// 第一次进入队伍检查
	public class CMD_DESTINYARENA_INIT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 9462;
		}

		public async override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			// A locked role gets a success reply rather than an error. The IsTeamInit flag set
			// after QuickTeam makes the quick team run at most once per role.
			if (!player.Role.IsUnlock(165)) return ResponseUtil.Success;
			if (player.Role.DestinyArenaInfo.IsTeamInit) return ResponseUtil.Success;
			player.Role.DestinyArenaInfo.QuickTeam();
			player.Role.DestinyArenaInfo.IsTeamInit = true;
			return ResponseUtil.Success;
		}
	}
	
	public class CMD_DESTINYARENA_GET_BATTLE_LIST : LegionCommand
	{
		public override ushort GetMsgID()
		{
			return 9450;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");
			// Zone message 17201 carries only the Guid.
			var response = await Api.Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),17201, new DData("guid", role.Guid));
			// On success the zone's version is stored and passed to ClearSeasonTicketsIfNeeded. A
			// failure is returned without touching local state.
			if (ErrType.IsSuccess(response))
			{
				var version = response.QueryLong("version", 0L);
				role.DestinyArenaInfo.Version = version;
				role.ClearSeasonTicketsIfNeeded(version);
			}
			
			return response;
		}
	}
	
	public class CMD_DESTINYARENA_BATTLE_INFO : LegionCommand
	{
		public override ushort GetMsgID()
		{
			return 9451;
		}

		public async override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			var role = player.Role;
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			// Missing request fields are sent as defaults: rank 0 and suppress false.
			var argsEx = new DData("guid", role.Guid, "enemy", args.QueryString("enemy"),
				"myRank", args.QueryInt("myRank", 0),"enemyRank", args.QueryInt("enemyRank", 0),
				"suppress", args.QueryBoolean("suppress", false));
			var response = await Api.Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),17202, argsEx);
			if (!ErrType.IsSuccess(response))
			{
				return response;
			}
			
			var seed = IdGenerater.GenerateId();
			// The zone reply is kept with the battle under a fresh seed, and the same reply goes
			// back to the client as opponent.
			player.AddBattle(BattleType.ZoneDestinyArena, seed, response);
					
			return new DData("seed", seed, "opponent", response);
		}
	}
	
	public class CMD_DESTINYARENA_RANK : LegionCommand
	{
		public override ushort GetMsgID()
		{
			return 9463;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			var response = await Api.Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),17218, new DData("guid", role.Guid));

			return response;
		}
	}
	
	// 打赏
	public class CMD_DESTINYARENA_BALANCE_TOP : LegionCommand
	{
		public override ushort GetMsgID()
		{
			return 9468;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			// Zone message 17222 is sent with only the Guid, and its reply is passed back
			// unchanged.
			var response = await Api.Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),17222, new DData("guid", role.Guid));

			return response;
		}
	}
}
