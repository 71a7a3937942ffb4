/*
 * Starts a hero poetry level battle after the same checks as settlement: the level exists, is not
 * yet cleared and passes its battle check. A new record id is generated, returned as the seed and
 * registered with the battle, together with the team adjusted for the chapter's MaxId. For a jump
 * battle, the level's battle id goes into args, and a non-null jump result replaces the seed
 * reply.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9001)]
	public class CMD_HEROPOETRY_START_BATTLE : RoleCommand
	{
		public override ushort GetMsgID() => 9001;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int id = args.QueryInt(DBKey.Id);
			var config = HeroPoetryLevelConfigCategory.Instance.Get(id);
			if (config == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			if (player.HeroPoetryInfo.CheckClearanceBit(config.MaxId,config.ChapterId,config.LevelId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			if (!config.IsCanBattle(player))
			{
				return ResponseUtil.CommonError("Battle_NotMatch");
			}

			BattleType battleType = BattleType.HeroPoetry;
			long curRecordId = IdGenerater.GenerateId();
			
			var teamDb = player.GetTeamDb(TeamType.PicturePage);
			teamDb = player.GetHeroPoetryTeamDb(teamDb,config.MaxId);
			player.AddBattle(battleType, curRecordId, TeamType.PicturePage,true, teamDb);

			DData response = new DData("seed", curRecordId);
			if (args.QueryBoolean("isJump"))
			{
				args.Set("level",config.BattleId);
				var result = await BattleHelper.StartJumpBattle(battleType, player, args, response);
				if (result != null)
				{
					return result;
				}
				
			}
			return response;
		}
	}
}
