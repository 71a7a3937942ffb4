/*
 * Handles message 6051, which sells item 1201 in a pack of 1 for 250 diamonds or a pack of 10 for
 * 2200. Diamonds, a daily purchase count and bag space are all checked before any change.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(6051, needLock: true)]
	public class CMD_DRAW_BUYTOKEN : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6051;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int count = args.QueryInt("num", 0);
			switch (count)
			{
			case 1:
			case 10:
			{
				int diamondCost = ((count == 1) ? 250 : 2200);
				if (!player.CheckDiamond(diamondCost))
				{
					return ResponseUtil.CommonError("Draw_BuyToken_NotEnough_Diamond");
				}
				// Both pack sizes have a limit of 100 purchases, counted separately in daily
				// records 1005 and 1006; each purchase adds 1 to its record, whatever the pack
				// size.
				int dailyLimit = ((count == 1) ? 100 : 100);
				int id = ((count == 1) ? 1005 : 1006);
				if (player.GetDailyRecord(id) >= dailyLimit)
				{
					return ResponseUtil.CommonError("Draw_BuyToken_Limit");
				}
                if (!player.CheckBagAmount(1201, count))
                {
                    return ResponseUtil.CommonError("Bag_Full");
                }
				// Every check has already passed, so a rejected request spends nothing.
				player.UseDiamond(diamondCost, "购买招募令");
				player.AddDailyRecord(id, 1);
				player.GiveBonus(1201, count, "购买招募令");
				return ResponseUtil.Success;
			}
			default:
				return ResponseUtil.CommonError("Data_Error");
			}
		}
	}
}
