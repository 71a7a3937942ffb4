/*
 * Settles a hero poetry level battle. It rejects unknown levels, already cleared levels and
 * players who fail the level's battle check. The win is then taken from a stored jump-battle
 * record, or, for a claimed win with no record, from a server-side battle query. A confirmed win
 * grants the level bonus and sets its clearance bit. The battle is removed either way, and the
 * reply carries the exported bonus and the outcome.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9002)]
	public class CMD_HEROPOETRY_BALANCE_GAME : RoleCommand
    {
	    public override ushort GetMsgID() => 9002;

	    public override async ETTask<DData> ProcessCommand(Player player, DData args)
	    {
		    bool isWin = args.QueryBoolean("isWin");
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
		    var playerTeam = player.GetBattleTeam(battleType);
		    bool isJump = args.QueryBoolean("isJump");
		    DData record = isJump ? player.GetBattleDb(battleType) : null;
		    if (record == null && isWin)
		    {
			    args.Set("level",config.BattleId);
			    record = await BattleHelper.QueryBattle(battleType, player, args);
				if (!ErrType.IsSuccess(record))
				{
					return player.CommonError(battleType,record);
				}
		    }

		    // A client-reported win stands only if the record's iswin agrees. A loss stays a loss
		    // without reading the record, which may then be null.
		    isWin = isWin ? record.QueryBoolean("iswin") : isWin;
		    if (isWin)
		    {
			    player.GiveBonus(config.GetBonusInfos(), "英雄诗篇");
			    player.HeroPoetryInfo.SetClearanceBit(config.MaxId,config.ChapterId,config.LevelId,true);
		    }
		    player.RemoveBattle(battleType);
		    
		    DData result = new DData();
		    var bonus = player.Role.ExportBonus();
		    result.Set("bonus", bonus);
		    result.Set("isWin", isWin);
		    result.Set("isJump",isJump);
		    if (isWin && Define.CheckTeam)
		    {
			    result.Set("team",playerTeam);
			    result.Set("sver",BattleMgr.FVersion);
		    }
		    return result;
		}
    }
}
