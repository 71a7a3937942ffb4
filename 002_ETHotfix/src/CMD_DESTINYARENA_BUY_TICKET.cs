/*
 * Sells destiny arena tickets for diamonds. The requested amount is checked against a cap of 20 on
 * TicketBuyCount, then 50 diamonds per ticket are charged, item 1233 is granted and the counter is
 * raised.
 */
using ETModel;

namespace ETHotfix
{

	public class CMD_DESTINYARENA_BUY_TICKET : LegionCommand
	{
		public override ushort GetMsgID() => 9464;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			await ETTask.CompletedTask;

			//活动关闭时也要能购买挑战券
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			int amount = args.QueryInt("Amount");
			if (amount <= 0) return ResponseUtil.CommonError("Data_Error");

			// Example: TicketBuyCount 18 plus Amount 3 gives 21, which is over the cap, so nothing
			// is charged.
			if (amount > 20 || role.DestinyArenaInfo.TicketBuyCount + amount > 20)
			{
				return ResponseUtil.CommonError("Activity_NoBuyTimes");
			}

			// For example, 4 tickets cost 200 diamonds.
			int cost = amount * 50;

			if (!role.CheckDiamond(cost)) return ResponseUtil.CommonError("NotEnough_Diamond");
			role.UseDiamond(cost, "铁域争锋");
			role.GiveBonus(1233, amount, "铁域争锋", 1);

			// The counter grows only after the checks pass and the charge and grant have run, so a
			// rejected request uses no buy times.
			role.DestinyArenaInfo.TicketBuyCount += amount;

			return ResponseUtil.Success;
		}
	}

}
