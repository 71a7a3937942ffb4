/*
 * Activates a holy item from a unit. It accepts only units whose linked quality reaches the
 * 真神limit threshold. It pays the level-0 cost table, adds the holy item, refreshes every cached
 * hero using it, records the task and log, then queues a holy extra message.
 */
namespace ETHotfix;

using ETModel;

public class CMD_HOLY_ITEM_ACTIVE : RoleCommand
{
    
    public override ushort GetMsgID()
    {
        return 6191;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var idx = args.QueryLong("iid");
        var unit = player.Role.GetUnit(idx);
        if (unit == null)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }
        
        var quality = unit.GetLinkUnitQuality();
        // Quality at or above the threshold leads to activation; anything lower is answered with
        // Data_Error.
        if (((int)quality).IsQualityGreaterOrEqual((int)Quality.真神limit))
        {
            // Level 0 is the activation cost. Item1 holds item ids and Item2 holds the matching
            // counts by index.
            var arrCou = HolyItemConfigCategory.Instance.GetUpgradeItemAndCount(unit.UnitId, 0);
            if (arrCou.Item1 == null || arrCou.Item1.Length == 0 || arrCou.Item2 == null || arrCou.Item2.Length == 0)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            // Each pair is checked and paid in turn. An id of 0 counts as bad config.
            for (int i = 0; i < arrCou.Item1.Length; i++)
            {
                if (arrCou.Item1[i] == 0)
                {
                    return ResponseUtil.CommonError(ErrType.Data_Error);
                }
                var itemNum = player.GetItemNum(arrCou.Item1[i]);
                if (itemNum < arrCou.Item2[i])
                {
                    return ResponseUtil.CommonError(ErrType.HolyItem_UpgradeItem_Deficiency);
                }
                player.Role.CostItem(arrCou.Item1[i], arrCou.Item2[i], "圣物升级");
            }
            
            // Cached heroes using this unit id recompute their holy stats, because the item now
            // exists.
            player.Role.HolyItems.AddHolyItem(unit.UnitId);
            var heroes = player.Role.CacheUnits.GetHeroes(unit.UnitId);
            heroes?.ForEach(v =>
            {
                v?.Unit?.RefreshHoly();
            });
            //玩家-圣物激活
            player.Role.AddTaskRecord(TaskType.激活的圣物数量, 1);
            DA.LogHolyItemActive(player, unit.UnitId);
        }
        else
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }
        // The extra message is queued only on success; every failure returns earlier.
        player.AddExtraMessage(ExtraMessageType.Holy, unit.UnitId);
        

        return ResponseUtil.Success;
    }
}
