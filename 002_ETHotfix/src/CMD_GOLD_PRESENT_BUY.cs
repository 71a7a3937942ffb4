/*
 * Handles message 8600, one purchase from the gold present slot chosen by index: it spends that
 * slot's diamond cost, gives gold as item 1001, possibly multiplied by a critical roll, and counts
 * one buy.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GOLD_PRESENT_BUY : RoleCommand
	{
		public override ushort GetMsgID() => 8600;
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int index = args.QueryInt("index");
			if (index < 0 || index >= CommonConfig.GoldPresentNeed.Length) return ResponseUtil.CommonError("Data_Error");
			int costDiamond = CommonConfig.GoldPresentNeed[index];
			int num = player.Role.GetGoldPresentNum(index);
			// With no buys left in the slot or a failed CheckDiamond, nothing is spent and plain
			// Success is returned rather than an error.
			bool canbuy = num > 0 && player.CheckDiamond(costDiamond);
			if (canbuy)
			{
				var data_ = new DData();
				player.UseDiamond(costDiamond, "金币馈赠");
				int gold = player.Role.GetGoldPresentGold(index);
				int rate = RandomX.I.Select(1, 100);
				// A roll from Select(1, 100) at or below GoldPresentCritica[0] multiplies the gold
				// by GoldPresentCritica[1]; with values 20 and 2, a roll of 15 doubles it and sets
				// "c" in the reply.
				if (rate <= CommonConfig.GoldPresentCritica[0])
				{
					gold = gold * CommonConfig.GoldPresentCritica[1];
					data_.Set("c", true);
				}
				data_.Set("n", gold);
				player.GiveBonus(1001, gold, "金币馈赠", 1);
				player.Role.SetGoldPresentNum(index);
				player.Role.AddDailyTaskProg(20);
				return data_;
			}
			return ResponseUtil.Success;
		}
	}
}
