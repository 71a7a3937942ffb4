/*
 * Opens batch-usable boxes and unit items in one request. It refuses only when both the item space
 * (500) and the hero bag are full. Otherwise it builds a mask of item types that can't be stored,
 * then walks every item the role holds with a positive count and passes each eligible one to
 * player.UseItem. The mask grows during the walk as space runs out, so later items of a full type
 * are skipped. The first error from UseItem stops the loop and is returned, and items used before
 * it stay used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    //一键使用宝箱
    public class CMD_ITEM_ALL_USE_BOX : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemAllUseBox;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData response = new DData();
            //背包检验
            var heroBagLimit = player.GetHeroBagLimit();
            //检查空间是否有空间放置用户档次获得所有奖励
            if (player.Role.GetUsedSpace() >= 500 && player.UnitContainer.GetHerosCount() >= heroBagLimit)
            {
                return ResponseUtil.CommonError(CommonTipsDesc.Item_And_Hero_Bag_Full);
            }

            ItemType ignoreType = ItemType.None;//当前无法存入的物品类型

            //预加入空间不足忽略物品类型
            if (player.UnitContainer.GetHerosCount() >= heroBagLimit)
                ignoreType |= ItemType.Unit;
            if (player.Role.GetUsedSpace() >= 500)
                ignoreType |= ItemType.Box;

            List<int> itemIds = new List<int>();
            // Ids are copied into a list first, so the loop below doesn't enumerate the collection
            // that UseItem changes.
            foreach (var kv in player.Role.Items.ID2Entity)
            {
                if (kv.Value.Count > 0)
                {
                    itemIds.Add(kv.Key);
                }
            }

            for (int i = 0; i < itemIds.Count; i++)
            {
                var config = ItemConfigCategory.Instance.Get(itemIds[i]);//检验是否为宝箱和单位
                if (!config.ItemType.Is(ItemType.BatchUseBox) || config.ItemType.Is(ignoreType))
                    continue;

                // The count is read again because earlier uses in this loop may have changed it.
                var num = player.Role.GetItemNum(itemIds[i]);
                if (num <= 0)
                    continue;
                //只处理指定类型的宝箱
                if (config.ItemType.Is(ItemType.Box))
                {
                    var boxInfo = BoxConfigCategory.Instance.GetConfig(itemIds[i]);
                    var boxType = boxInfo.BoxType;
                    // Only boxes of type Judge, or inside the MDJVoucher1 to MDJVoucher2 range,
                    // are opened; all other boxes are skipped.
                    if (boxType != BoxType.Judge && (boxType < BoxType.MDJVoucher1 || boxType > BoxType.MDJVoucher2))
                        continue;
                    if (boxInfo != null && boxInfo.UnlockKind > 0)
                    {
                        if (!player.IsUnlock(boxInfo.UnlockKind))
                            continue;
                    }
                }
                //剩余可使用背包数
                else if (config.ItemType.Is(ItemType.Unit))
                {
                    // Unit use is capped at the free hero slots: with limit 100 and 97 heroes, num
                    // 5 becomes 3. Zero free slots blocks Unit for the rest of the loop.
                    var restUnitBag = heroBagLimit - player.UnitContainer.GetHerosCount();
                    if (restUnitBag == 0)
                    {
                        ignoreType |= ItemType.Unit;
                        continue;
                    }
                    else
                        num = Math.Min(num, restUnitBag);
                }

                DData error = player.UseItem(itemIds[i], num);
                if (error != null)
                {
                    return error;
                }

                // Item space is checked again after each use, so later boxes are skipped once it
                // reaches 500.
                if (!ignoreType.Is(ItemType.Box) && player.Role.GetUsedSpace() >= 500)
                    ignoreType |= ItemType.Box;
            }
            return response;
        }
    }
}
