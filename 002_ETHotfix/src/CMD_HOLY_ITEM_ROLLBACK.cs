/*
 * Rolls back a holy item for a fixed 200 diamonds. It requires the item to exist with a level
 * other than -1, then pays, rolls back and queues a holy extra message.
 */
namespace ETHotfix;

using ETModel;

public class CMD_HOLY_ITEM_ROLLBACK : RoleCommand
{
    
    public override ushort GetMsgID()
    {
        return 6193;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var unitId = args.QueryInt("unitId");
        var holyItemEns = player.GetHolyItem(unitId);
        // A missing item is mapped to -1, so it counts as locked, just like an item at level -1.
        if ((holyItemEns?.Level ?? -1) == -1)
        {
            return ResponseUtil.CommonError(ErrType.HolyItem_UnLock);
        }

        if (!player.Role.CheckCost(ItemConstId.Diamond, 200))
        {
            return ResponseUtil.CommonError(ErrType.NotEnough_Diamond);
        }
        // The diamonds are taken before RollbackHolyItem runs.
        player.Role.Cost(ItemConstId.Diamond, 200, "圣物回退");
        
        player.RollbackHolyItem(unitId, "圣物回退");
        player.AddExtraMessage(ExtraMessageType.Holy, unitId);
        
        return ResponseUtil.Success;
    }
    
}
