/*
 * Upgrades a dice-map building event (barracks, mine or garden site) by one level. The event's
 * stop count must reach the next level config's Arg. On success it updates the max-level records
 * for barracks and mine and logs the upgrade.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_UP_EVENT : RoleCommand
	{
		public override ushort GetMsgID() => 8402;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int eventId = args.QueryInt("id");

            // Ids at or above RAND_EVENT_INDEX_GAP carry the node type as their quotient. Example:
            // 3 × GAP + 7 yields type 3. Smaller ids are the type itself.
            var stype = (DiceMapNodeType)(eventId >= DiceMapConst.RAND_EVENT_INDEX_GAP ? eventId / DiceMapConst.RAND_EVENT_INDEX_GAP : eventId);
            if (stype != DiceMapNodeType.Barracks && stype != DiceMapNodeType.Mine && stype != DiceMapNodeType.GuardenSite)
                return ResponseUtil.CommonError(ErrType.DiceMap_Node_Error);

            var level = player.DiceMapInfo.GetEventLevel(eventId);
            var config = DiceMapRandomEventConfigCategory.Instance.GetEventLevelConfig((DiceMapNodeType)stype, level + 1);
            // A missing config for level + 1 means the event is already at its top level.
            if (config == null)
                return ResponseUtil.CommonError(ErrType.DiceMap_Event_Upgrade_Error);

            var value = player.DiceMapInfo.GetEventStopNum(eventId);
            // The stop count is compared but not consumed by the upgrade.
            if(value < config.Arg)
                return ResponseUtil.CommonError(ErrType.DiceMap_Event_Stop_NotEnough);
            
            player.DiceMapInfo.SetEventLevel(eventId, level + 1);

            if (stype == DiceMapNodeType.Barracks)
            {
                player.SetMaxRecord(RecordKey.BarLevel, level + 1);
            }
            else if (stype == DiceMapNodeType.Mine)
            {
                player.SetMaxRecord(RecordKey.MinLevel, level + 1);
            }

            player.AddRecord(RecordKey.DiceMapUpEvent, 1);

            // Receives the level before the upgrade.
            DA.LogDiceMapEventUp(player.Role, eventId, level);

            return ResponseUtil.Success;
        }
    }
}
