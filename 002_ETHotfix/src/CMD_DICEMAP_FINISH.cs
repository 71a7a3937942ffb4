/*
 * Resolves the finish event at the dice-map grid the player stands on. It looks up the node by map
 * level and position, refuses one already done, and returns TriggerFinishEvent's result under "e".
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_FINISH : RoleCommand
	{
		public override ushort GetMsgID() => 8401;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var response = new DData();

            var index = player.DiceMapInfo.GetPosIndex();
            var nodeInfo = player.DiceMapNodeContainer.GetNode(player.DiceMapInfo.GetMapLevel(), index);
            if (nodeInfo.IsDone)
                return ResponseUtil.CommonError(ErrType.DiceMap_Event_IsDone);

            // 添加随机事件
            var eventRes = player.DiceMapInfo.TriggerFinishEvent(player.Role, args);
            // A null event result is reported as DiceMap_No_Event.
            if (eventRes == null)
                return ResponseUtil.CommonError(ErrType.DiceMap_No_Event);

            response.SetData("e", eventRes);

            return response;
        }
    }
}
