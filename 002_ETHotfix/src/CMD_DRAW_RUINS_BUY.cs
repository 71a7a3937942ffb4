/*
 * Sells ruins draw items for diamonds in bundles of exactly one or ten, each with its own daily
 * purchase counter. Any other positive count buys nothing and still returns success.
 */
namespace ETHotfix
{
    using ETModel;

    /// <summary>
    /// 遗迹抽奖购买
    /// </summary>
    public class CMD_DRAW_RUINS_BUY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6181;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int count = args.QueryInt("count");
            if (count <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (count == 1 || count == 10)
            {
                // The single and ten bundles use separate daily records, each capped at 100
                // purchases. Each record grows by one per purchase, not per item.
                int type = count == 1 ? (int)ItemIdFixed.RuinsDrawCountT : (int)ItemIdFixed.RuinsDrawCount;
                int countLimit = count == 1 ? 100 /*单抽遗迹次数上限*/: 100 /*十抽遗迹次数上限*/;
                if (player.GetDailyRecord(type) >= countLimit)
                {
                    return ResponseUtil.CommonError("Activity_NoBuyTimes");
                }
                int needDiamond = count == 1 ? 220/*单段购买需要钻石数量*/: 2000/*十连购买需要钻石数量*/;
                // Diamonds and bag space are both checked before anything is spent, so a failed
                // check changes nothing.
                if (!player.CheckDiamond(needDiamond))
                {
                    return ResponseUtil.CommonError("NotEnough_Diamond");
                }
                if (!player.CheckBagAmount((int)ItemIdFixed.RemnantItem, count))
                {
                    return ResponseUtil.CommonError("Bag_Full");
                }
                player.UseDiamond(needDiamond, /*遗迹购买抽奖*/"遗迹抽奖购买");
                player.GiveBonus((int)ItemIdFixed.RemnantItem, count, /*遗迹购买抽奖*/"遗迹抽奖购买", 1, 0L);
                player.AddDailyRecord(type, 1);
            }

            return ResponseUtil.Success;
        }
    }
}
