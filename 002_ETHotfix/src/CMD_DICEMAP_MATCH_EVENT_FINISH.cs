/*
 * Completes a beginning event at the player's position on the match map. It grants the event's
 * bonus, marks the node done and records the player's guid on that node in MatchMapData. It also
 * adds the matching achievement record.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_MATCH_EVENT_FINISH : RoleCommand
	{
		public override ushort GetMsgID() => 8414;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var index = player.DiceMapInfo.MatchPosIndex;
            // Match nodes are looked up under map level 0 with MatchPosIndex, not with the
            // player's own level and position.
            var nodeInfo = player.DiceMapNodeContainer.GetNode(0, index);
            if (nodeInfo.IsDone)
                return ResponseUtil.CommonError(ErrType.DiceMap_Event_IsDone);

            // Only the BeginMind and BeginGluttony match events are accepted.
            if (nodeInfo.MatchEventType != (int)DiceMapRandomEventType.BeginMind &&
                nodeInfo.MatchEventType != (int)DiceMapRandomEventType.BeginGluttony)
                return ResponseUtil.CommonError(ErrType.DiceMap_Node_Error);

            DData response = new DData();
            // The bonus event id is BEGINNING_START_EVENT_ID plus the node's event type, and the
            // granted items go into the response.
            player.DiceMapInfo.GiveBonusEvent(DiceMapConst.BEGINNING_START_EVENT_ID + nodeInfo.MatchEventType,  response);

            // 标记当前节点完成
            nodeInfo.SetDone(true);

            //  节点标记玩家id，用于表情
            var p4 = player.DiceMapInfo.MatchMapData?.QueryData("p4") ?? new DData();
            // Only the first player to finish a node is stored under its index, and later players
            // leave that entry unchanged.
            if (!p4.ContainsKey(nodeInfo.NodeIndex.ToString()))
            {
                p4.Set(nodeInfo.NodeIndex.ToString(), new DData("guid", player.Guid, "type", nodeInfo.MatchEventType));
                player.DiceMapInfo.MatchMapData.Set("p4", p4);
                player.DiceMapInfo.MatchMapData = player.DiceMapInfo.MatchMapData;
            }

            // 添加成就
            if (nodeInfo.MatchEventType == (int)DiceMapRandomEventType.BeginMind)
                player.AddRecord(RecordKey.BeginMind, 1);
            else if (nodeInfo.MatchEventType == (int)DiceMapRandomEventType.BeginGluttony)
                player.AddRecord(RecordKey.BeginGluttony, 1);

            return response;
        }
    }
}
