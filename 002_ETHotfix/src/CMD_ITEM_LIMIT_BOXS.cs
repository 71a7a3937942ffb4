/*
 * Opens a level-gated box item in stages. Each config row of type 0 pays its bonus once the
 * player's level reaches the row's LimitValue. The item records the highest value paid, so a row
 * is not paid twice. The item is dropped only when the last row pays out in this request.
 */
using System;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_ITEM_LIMIT_BOXS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemLimitBoxs;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var item = player.Role.Items.GetItem(args.QueryString(PlayerKey.Id));
            if (item == null)
            {
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            }
            var boxInfo = SpecialLimitBoxsConfigCategory.Instance.GetConfig(item.ClassId);

            int limitLevel;
            // Items without config rows return success and nothing changes.
            if (boxInfo == null || boxInfo.Count <= 0)
                return ResponseUtil.Success;

            int temp = 0;
            foreach (var box in boxInfo)
            {
                switch (box.LimitType)
                {
                    case 0:
                        limitLevel = item.GetLevelLimitBox();
                        // Rows at or below the recorded level were already paid, and rows above
                        // the player's level stay pending. With recorded 10, rows 10/20/30 and
                        // player level 25, only the 20 row pays.
                        if (box.LimitValue > limitLevel)
                        {
                            if (player.Level >= box.LimitValue)
                            {
                                item.SetLevelLimitBox(box.LimitValue);
                                player.GiveBonus(box.GetBonusInfos(), "限制宝箱");
                                // temp is the row index, so the item goes away only when the final
                                // row is the one being paid.
                                if (temp == boxInfo.Count - 1)
                                    player.Role.DropItem(item, "限制宝箱");
                            }
                        }
                        break;
                }
                temp++;
            }
            return ResponseUtil.Success;
        }
    }
}
