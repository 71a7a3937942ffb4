/*
 * Settles a rift battle started by CMD_RIFT_PLAY. The type-104 theme must be open and within
 * battle time, and riftlv must equal the level stored at start in ProgValue2. A claimed win is
 * checked against stored battle data when jumping, or against QueryBattle otherwise. A new best
 * level updates the theme's ranking, and the reply reports any rank change.
 */
namespace ETHotfix
{
    using ETModel;

    /// <summary>
    /// 裂隙玩法结束
    /// </summary>
    public class CMD_RIFT_BALANCE_GAME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8901;
        }


        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            Theme rift = role.GetThemeByType(104);
            if (rift == null || !rift.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            if (!rift.CheckGiftInBattleTime())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            int level = args.QueryInt("riftlv");
            if (rift.ProgValue2 != level)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var btype = BattleType.Rift;
            var playerTeam = role.Player.GetBattleTeam(btype);
            bool jump = args.QueryBoolean("isJump");
            // With isJump, the stored battle data is used. With no data and a claimed win, the
            // battle is queried, and the query's iswin then replaces the claim. A claimed loss is
            // not queried.
            DData data = jump ? role.Player.GetBattleDb(btype) : null;
            // Step is set into args before the query, in the same way CMD_RIFT_PLAY sets it at
            // start.
            args.SetInt("step", rift.Step);
            bool isWin = args.QueryBoolean("isWin");
            if (data == null && isWin)
            {
                data = await BattleHelper.QueryBattle(btype, role.Player, args, BattleCheckKind.Default);
                if (!ErrType.IsSuccess(data))
                {
                    return data;
                }
            }
            if (isWin)
            {
                isWin = data.QueryBoolean("iswin");
            }

            // The battle is removed on every settlement that passes the checks, win or loss.
            role.Player.RemoveBattle(btype);
            DData response = new DData();
            // ProgValue3 is set to the current day's start on each settlement, win or loss.
            rift.ProgValue3 = DateMgr.Game.GetDayStartTime(); // 记录通关时间
            var old = rift.ProgValue;
            // Only a win above the stored best level raises ProgValue and touches the ranking.
            if (isWin && old < level)
            {
                rift.ProgValue = level;
                var handler = SingleComponent<ThemeComponent>.Instance.GetRankHandler(rift.ID);
                long rankDate = rift.GetStepTime();
                int oldRank = await handler.QueryIndexAsync(role.Guid, rankDate);
                await handler.TryInsertAsync(role, rift.ProgValue, rankDate);
                int rank = await handler.QueryIndexAsync(role.Guid, rankDate);
                // A first entry reports rank1 as the new rank. An improvement reports rank2 as
                // places gained, for example 15 to 9 gives 6.
                if (oldRank == 0)
                {
                    response.Set("rank1", rank);
                }
                else if (rank < oldRank)
                {
                    response.Set("rank2", oldRank - rank);
                }
            }
            // Team and version are added only when a team exists and Define.CheckTeam is set.
            if (playerTeam != null && Define.CheckTeam)
            {
                response["team"] = playerTeam;
                response["sver"] = BattleMgr.FVersion;
            }

            return response;
        }
    }
}
