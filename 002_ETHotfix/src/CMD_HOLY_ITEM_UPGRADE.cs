/*
 * Raises a holy item by one level. It checks the config, ownership and max level, then pays the
 * next level's item costs and stores the new level. After that it refreshes the heroes using the
 * item, updates the max-level task record and queues a holy extra message. When resonance is
 * unlocked, it also refreshes the holy resonance.
 */
namespace ETHotfix;

using ETModel;

public class CMD_HOLY_ITEM_UPGRADE : RoleCommand
{
    
    public override ushort GetMsgID()
    {
        return 6192;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var unitId = args.QueryInt("UnitId");
        var holyItemEns = player.GetHolyItem(unitId);
        // The config is checked before ownership, so an unknown id gives Data_Error rather than
        // HolyItem_UnLock.
        var holyItemConfig = HolyItemConfigCategory.Instance.Get(unitId);
        if (holyItemConfig == null)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        if (holyItemEns == null)
        {
            return ResponseUtil.CommonError(ErrType.HolyItem_UnLock);
        }

        var curLevel = holyItemEns.Level;
        if (curLevel >= holyItemConfig.MaxLevel)
        {
            return ResponseUtil.CommonError(ErrType.HolyItem_MaxLevel);
        }
        // Costs are looked up for the target level; going from level 2 reads the table for level
        // 3.
        var arrCou = HolyItemConfigCategory.Instance.GetUpgradeItemAndCount(unitId, curLevel + 1);
        if (arrCou.Item1 == null || arrCou.Item1.Length == 0 || arrCou.Item2 == null || arrCou.Item2.Length == 0)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }
        // Ids and counts pair up by index, and a zero id is treated as bad config.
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
        player.Role.HolyItems.SetHolyItemLevel(unitId, curLevel + 1);
        
        var heroes = player.Role.CacheUnits.GetHeroes(unitId);
        heroes?.ForEach(v =>
            {
                v?.Unit?.RefreshHoly();
            });
        
        // The task record keeps the highest level reached, here the new level.
        player.Role.SetTaskMaxRecord(TaskType.圣物最大等级, curLevel + 1);

        player.AddExtraMessage(ExtraMessageType.Holy, unitId);
        if (player.IsUnlockResonanceHoly())
        {
            // Resonance is refreshed when this item is part of resonance, or when its new level
            // reaches the resonance HolyLevel.
            if (player.ResonanceInfo.CheckResonanceHolyItem(unitId) || curLevel + 1 >= player.ResonanceInfo.HolyLevel)
            {
                player.ResonanceInfo.RefreshHolyResonance(true);
            }
        }
        return ResponseUtil.Success;
    }
    
}
