/*
 * Claims week card rewards for every day reached since the last claim. The day index is capped at
 * 7, and each day after the stored claim count is paid: day 1 with FirstDay, later days with
 * Daily. The card is removed once day 7 is reached instead of the count being stored.
 */
using System;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class ITEM_WEEK_CARD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemWeekCard;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            //获取周卡道具
            var item = role.Items.GetItem(args.QueryString(PlayerKey.Id));
            if (item == null)
            {
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            }
            var cardConfig = ThemeWeekCardConfigCategory.Instance.GetConfig(item.ClassId);
            if (cardConfig == null)
            {
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            }

            var lastDay = item.GetWeekCardTimes();
            var day = item.GetWeekCardDayIndex();
            // Because of the cap at 7, a card left unclaimed past seven days pays only up to day
            // 7.
            day = Math.Min(day, 7);

            //今日已领取
            if (day <= lastDay)
                return ResponseUtil.CommonError("");

            //刷出
            if (day >= 7)
                role.DropItem(item, "周卡");
            else
                item.SetWeekCardTimes(day);

            // With last claim 2 and day index 5, days 3, 4 and 5 are paid with Daily. With last 0
            // and day 1, FirstDay is paid once.
            for (int i = lastDay + 1; i <= day; i++)
            {
                if (i == 1)
                    role.GiveBonus(cardConfig.Item, cardConfig.FirstDay, "周卡");
                else
                    role.GiveBonus(cardConfig.Item, cardConfig.Daily, "周卡");
            }


            role.AddExtraMessage(90, item.ClassId);
            return ResponseUtil.Success;
        }
    }
}
