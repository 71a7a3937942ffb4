/*
 * Performs one dice roll on the dice map. The current grid must be resolved, a pending upgrade
 * blocks the roll, and the player must hold item 1139. The roll picks a mystery state, and the
 * first two rolls pass forceRoll 2 to DiceMapHelper.GetRandomGrid. The player then moves, the item
 * cost is paid or waived, events on passed-over grids and the landing event are collected, and the
 * landing grid may be marked for a free re-roll. The response holds from and to indexes, the roll
 * value, gained exp, passed-grid events "s", the landing event "e" and the drama list "p2".
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	public class CMD_DICEMAP_ROLL : RoleCommand
	{
		public override ushort GetMsgID() => 8400;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // isMore, read from flag "a", is only passed to the log call at the end.
            bool isMore = args.QueryBoolean("a");

            var response = new DData();

            var level = player.DiceMapInfo.Level;
            var fromIndex = player.DiceMapInfo.PosIndex;

            // 地图配置
            var config = DiceMapLevelConfigCategory.Instance.Get(level);

            var mapInfo = DiceMapHelper.Instance.GetMapInfo(config.Map);

            var fromNode = mapInfo.GetNode(fromIndex);
            var nodeInfo = player.DiceMapNodeContainer.GetNode(level, fromIndex);
            // An unfinished grid blocks rolling unless its map node type is 1.
            if (!nodeInfo.IsDone && fromNode.Type != 1)
                return ResponseUtil.CommonError(ErrType.DiceMap_Node_Error);

            var nextConfig = DiceMapLevelConfigCategory.Instance.Get(level + 1);
            var oldExp = player.DiceMapInfo.Exp;
            // At the top level nextConfig is null, so the lifted comparison is false and never
            // blocks. A grid carrying the AGAIN mark also bypasses the upgrade block.
            if (nextConfig?.Exp <= oldExp && nodeInfo.MysteryType != DiceMapConst.AGAIN_EVENT_ID)
                return ResponseUtil.CommonError(ErrType.DiceMap_Can_Upgrade);

            if (nodeInfo.MysteryType != DiceMapConst.AGAIN_EVENT_ID)
            {
                // 检查物品是否足够
                if (!player.Role.CheckCost(1139, 1))
                {
                    return ResponseUtil.CommonError(ErrType.NotEnough_Item);
                }
            }

            // 神秘人状态
            var mysteryType = DiceMapMysteryType.None;
            // MoreRoll is tried before ToEvent, so at most one of them is chosen per roll.
            if (player.DiceMapInfo.TryMysteryType(DiceMapMysteryType.MoreRoll))
            {
                mysteryType = DiceMapMysteryType.MoreRoll;
            }
            else if (player.DiceMapInfo.TryMysteryType(DiceMapMysteryType.ToEvent))
            {
                mysteryType = DiceMapMysteryType.ToEvent;
            }

            // 判断是不是新手引导的后两步
            // 新手引导标记完成
            int forceRoll = 0;
            // Each guide record is set on first use, so only the first two rolls pass forceRoll 2
            // and later rolls pass 0.
            if (!player.HasRecord(RecordKey.DiceMapGuid))
            {
                forceRoll = 2;
                player.SetRecord(RecordKey.DiceMapGuid, true);
            }
            else if (!player.HasRecord(RecordKey.DiceMapGuid2))
            {
                forceRoll = 2;
                player.SetRecord(RecordKey.DiceMapGuid2, true);
            }
            (int targetIndex, int randomValue, int addExp, bool isTriggered) = DiceMapHelper.Instance.GetRandomGrid(player.Role, mapInfo, fromIndex, forceRoll, mysteryType, 6);

            // 骰子信息
            response.SetInt("f", fromIndex);
            response.SetInt("t", targetIndex);
            response.SetInt("r", randomValue);
            response.SetInt("p1", addExp);

            List<int> dramaList = new List<int>();
            if (mysteryType == DiceMapMysteryType.MoreRoll)
            {
                dramaList.Add((int)mysteryType);
            }
            else if (mysteryType == DiceMapMysteryType.ToEvent)
            {
                if (isTriggered)
                {
                    dramaList.Add((int)mysteryType);
                }
                else
                {
                    // A ToEvent state that did not trigger on this roll is added back as one buff
                    // use.
                    player.DiceMapInfo.AddBuffTimes((int)mysteryType, 1);
                }
            }

            player.DiceMapInfo.PosIndex = targetIndex;

            // These counts are read before the item is spent and are used only for the log call.
            int itemNum = (int)player.GetItemNum(1139);
            int itemNum2 = (int)player.GetItemNum(1140);
            int itemNum3 = (int)player.GetItemNum(1141);

            var rconfig = DiceMapRandomEventConfigCategory.Instance.Get(DiceMapConst.NOCOST_EVENT_ID);
            // Exactly one cost path runs per roll. An AGAIN mark is consumed, or the cost is
            // waived, or one item 1139 is spent.
            if (nodeInfo.MysteryType == DiceMapConst.AGAIN_EVENT_ID)
            {
                // 再骰事件自己会标记消耗
                nodeInfo.MysteryType = 0;
            }
            else if (player.DiceMapInfo.TryMysteryType(DiceMapMysteryType.NoCost) && randomValue % 2 == rconfig.SubArgs[0] && RandomX.I.Next(0, 100) >= rconfig.SubArgs[1])
            {
                // The waiver needs the NoCost state, roll parity equal to SubArgs[0], and
                // RandomX.I.Next(0, 100) at or above SubArgs[1]. Example: if SubArgs[0] is 0, only
                // even rolls qualify.
                response.SetBoolean("n", true);
                dramaList.Add(DiceMapConst.NOCOST_EVENT_ID);
            }
            else
            {
                player.CostItem(1139, 1, LogPath.DiceMap.AsString());
            }

            DData stopGrid = null;
            // Visits only the grids passed over, from fromIndex + 1 up to one short of the landing
            // grid. The landing grid is handled by TriggerNormalEvent.
            for (int i = 1; i < randomValue; i++)
            {
                int id = 0;
                // Wraps around the loop. Example: with MaxIndex 20, fromIndex 18 and i = 4, the
                // sum 22 exceeds 20, so id is 2.
                if (i + fromIndex > mapInfo.MaxIndex)
                {
                    id = i + fromIndex - mapInfo.MaxIndex;
                }
                else
                {
                    id = i + fromIndex;
                }

                // 中途格子
                var gridRes = player.DiceMapInfo.TriggerStopEvent(player.Role, id);
                if (gridRes != null && gridRes.Count != 0)
                {
                    if (stopGrid == null)
                    {
                        stopGrid = new DData();
                    }
                    // Keyed by grid id and created only when some grid returns a non-empty result,
                    // so "s" is absent when nothing fired.
                    stopGrid.SetData(id.ToString(), gridRes);
                }
            }

            // 微缩地图
            if (stopGrid != null)
            {
                response.SetData("s", stopGrid);
            }

            var eventRes = player.DiceMapInfo.TriggerNormalEvent(player.Role, ref dramaList);
            // By this point the move, the cost and the passed-grid events have already been
            // applied.
            if (eventRes == null)
                return ResponseUtil.CommonError(ErrType.DiceMap_No_Event);

            rconfig = DiceMapRandomEventConfigCategory.Instance.Get(DiceMapConst.AGAIN_EVENT_ID);
            // 选择操作格子不给
            if (fromNode.Type != 13 && player.DiceMapInfo.TryMysteryType(DiceMapMysteryType.Again) && rconfig.SubArgs[0] == randomValue)
            {
                // 保存后一格状态
                var nextNodeInfo = player.DiceMapNodeContainer.GetNode(level, targetIndex);
                // The mark makes the next roll from this grid skip the item cost and the upgrade
                // block. It is only set when the roll equals the AGAIN config's SubArgs[0].
                nextNodeInfo.MysteryType = DiceMapConst.AGAIN_EVENT_ID;
                dramaList.Add(DiceMapConst.AGAIN_EVENT_ID);
            }

            // 加经验
            player.DiceMapInfo.Exp += addExp;

            // 给奖励道具
            player.Role.GiveBonus(1141, 2, LogPath.DiceMapEvent.AsString(), 1);

            // Every successful roll also grants two of item 1141 and adds step, daily task and
            // theme progress.
            player.Role.AddRecord(RecordKey.DiceMapSteps, 1);
            player.Role.AddDailyTaskProg((int)RoleOptType.DiceMapStep, 1);
            player.Role.AddThemeProg(ThemeTaskType.DICEMAPROLL, 1);

            // 添加随机事件
            response.SetData("e", eventRes);
            response.Set("p2", dramaList);

            DA.LogDiceMapRoll(player.Role, isMore, config.Map, randomValue, fromIndex, itemNum, itemNum2, itemNum3);

            return response;
        }
    }
}
