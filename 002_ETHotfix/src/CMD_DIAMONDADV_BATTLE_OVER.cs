/*
 * Settles a finished Diamond Adventure battle. The client's tier and node must match the server's
 * Level + 1 and InNode. The reported outcome is checked against a battle result, taken from the
 * stored battle record when isJump is set or otherwise from BattleHelper.QueryBattleAuto. On a win
 * it grants the node's rewards, doubled during the welcome-back theme, marks the node Complete and
 * closes the run on the last node. Both outcomes remove the battle entry and are logged.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// 钻石大冒险-战斗(直接结束的)
	/// </summary>
	public class CMD_DIAMONDADV_BATTLE_OVER : RoleCommand
	{
		public override ushort GetMsgID() => 7502;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var battleType = BattleType.DiamondAdv;

            if (!player.IsOpenDiamondAdventure(true))
                return player.CommonError(BattleType.DiamondAdv, ErrType.Activity_Over);

            int targetLevel = args.QueryInt("dLv");
            int targetNode = args.QueryInt("dNode");

            // dLv is the 1-based tier and dNode the node index, so a request for any node other
            // than the current one is rejected.
            if (targetLevel != player.DiamondAdventure.Level + 1)
                return player.CommonError(BattleType.DiamondAdv, ErrType.Battle_NotMatch);

            if (targetNode != player.DiamondAdventure.InNode)
                return player.CommonError(BattleType.DiamondAdv, ErrType.Battle_NotMatch);

            var config = DiamondAdventureDataConfigCategory.Instance.GetConfig(targetLevel, targetNode);
            if (config == null)
                return player.CommonError(BattleType.DiamondAdv, ErrType.Data_Error);

            if (player.DiamondAdventure.State == 1)
                return player.CommonError(BattleType.DiamondAdv, ErrType.Data_Error);

            if (config.BattleId == 0)
                return player.CommonError(BattleType.DiamondAdv, ErrType.Data_Error);

            bool isWin = args.QueryBoolean("isWin");
            var isJump = args.QueryBoolean("isJump");
            var battleDb = isJump ? player.GetBattleDb(battleType) : null;
            if (battleDb == null)
            {
                battleDb = await BattleHelper.QueryBattleAuto(battleType, player, args);
                // A non-null failed result is returned as the error. A null result skips the
                // outcome check below.
                if (battleDb != null && !battleDb.IsSuccess())
                    return player.CommonError(battleType, battleDb);
            }

            if (battleDb != null)
            {
                // The server-side outcome must equal the client's isWin.
                if (battleDb.QueryBoolean("iswin") != isWin)
                    return player.CommonError(battleType, ErrType.Battle_NotMatch);
            }

            // Removed before rewards, on both a win and a loss.
            player.RemoveBattle(battleType);

            // Stays empty on a loss. A win adds the exported bonus under "bonus".
            var response = new DData();

            // 判断胜负，处理背包Bonus
            // 胜利
            if (isWin)
            {
                List<BonusInfo> list = config.GetBonusInfos();
                // During the theme, each reward is granted a second time with the extra argument
                // 3. For diamonds, GetDiamond is also counted twice.
                bool isInTheme = player.IsInThemeWelcomeBack();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Type == ItemType.DIAMOND)
                    {
                        int addValue = list[i].Amount;
                        // Example: with a feature value of 0.5, an amount of 10 becomes 15 before
                        // any theme doubling.
                        if (player.Role.IsInFantasyCard(0))
                            addValue = ((CommonConfig.DiamondAdventureFeature1 + 1) * addValue).int_value;

                        // mark 记录通行证获得钻石
                        player.DiamondAdventure.GetDiamond += addValue;
                        player.GiveBonus(list[i].Type, list[i].ClassId, addValue, LogPath.DiamondAdventure.AsString());
                        if (isInTheme)
                        {
                            player.DiamondAdventure.GetDiamond += addValue;
                            player.GiveBonus(list[i].Type, list[i].ClassId, addValue, LogPath.DiamondAdventure.AsString(), 3);
                        }
                    }
                    else
                    {
                        player.GiveBonus(list[i].Type, list[i].ClassId, list[i].Amount, LogPath.DiamondAdventure.AsString());
                        if (isInTheme)
                        {
                            player.GiveBonus(list[i].Type, list[i].ClassId, list[i].Amount, LogPath.DiamondAdventure.AsString(), 3);
                        }
                    }
                }

                var bonus = player.Role.ExportBonus();
                response.Set("bonus", bonus);

                // 设置当前节点为已完成
                player.DiamondAdventure.State = (int)DiamondAdventureState.Complete;
                // 战胜boss
                if (config.IsLast)
                {
                    player.DiamondAdventure.IsOver = true;
                    player.DiamondAdventure.AddTaskValue((int)DiamondAdventureTaskType.Boss, 1);
                    int nextLevel = player.DiamondAdventure.Level + 1;
                    // Example: Level 28 sets NextLevel to 29. At Level 29 it stays unset.
                    if (nextLevel < 30)
                    {
                        player.DiamondAdventure.NextLevel = nextLevel;
                    }
                    player.Role.AddTaskRecord(RecordKey.DiamondAdvLevel, 1);
                }
            }

            // InNode is not advanced here. The play command advances it once State is Complete.
            DA.LogDiamondAdventureBattle(player, 100, DateMgr.Game.GetWeekStartTime(), player.DiamondAdventure.Level, player.DiamondAdventure.InNode - 1, player.DiamondAdventure.InNode, isWin);
            return response;
        }
    }
}
