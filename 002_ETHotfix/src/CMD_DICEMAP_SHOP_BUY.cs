/*
 * Buys one entry from the dice-map shop. The index is bounds-checked and must not be sold already.
 * The cost item SubArgs[0] of amount Arg is checked and spent, the event's first bonus is granted,
 * and the entry is marked sold.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_SHOP_BUY : RoleCommand
	{
		public override ushort GetMsgID() => 8403;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int index = args.QueryInt("index");
            // An out-of-range index is reported as DiceMap_Shop_Expired.
            if (index < 0 || index >= player.DiceMapInfo.ShopList.Count)
                return ResponseUtil.CommonError(ErrType.DiceMap_Shop_Expired);

            // A sold entry cannot be bought twice.
            if (player.DiceMapInfo.CheckShopSaled(index))
                return ResponseUtil.CommonError(ErrType.Data_Error);

            int eventId = player.DiceMapInfo.ShopList[index];
            var config = DiceMapRandomEventConfigCategory.Instance.Get(eventId);
            if (config == null)
                return ResponseUtil.CommonError(ErrType.Data_Error);

            // 钻石不足
            if (!player.Role.CheckCost(config.SubArgs[0], config.Arg))
                return ResponseUtil.CommonError(ErrType.NotEnough_Diamond);

            // The cost is checked before it is spent, so a failed check changes nothing.
            player.Role.Cost(config.SubArgs[0], config.Arg, "骰子玩法商店事件消耗");

            // 给东西
            player.Role.GiveBonus(config.GetFirstBonus(), "骰子玩法商店事件消耗");

            // 请求中已经保证集合的索引存在
            player.DiceMapInfo.SetShopSaled(index, true);

            return ResponseUtil.Success;
        }
    }
}
