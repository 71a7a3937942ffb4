/*
 * Holds two gold present handlers: message 8601 resets the daily buy counts of all three slots
 * once configured hours pass, at most twice a day, and message 8602 buys several presents from one
 * slot in one request.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class CMD_GOLD_PRESENT_REFRESH : RoleCommand
	{
		public override ushort GetMsgID() => 8601;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			// GoldPresentReTimes counts today's refreshes; at 2, the request succeeds without
			// changing anything.
			int refTimes = player.GetDailyRecord(RecordType.GoldPresentReTimes);
			if (refTimes >= 2) return ResponseUtil.SuccessTask();
			// The next refresh hour is GoldPresentRefreshTime[refTimes + 1], so only entries 1 and
			// 2 are read here.
			int needTime = CommonConfig.GoldPresentRefreshTime[refTimes + 1];
			int curHour = DateMgr.Game.GetHourOfDay();
			if (curHour >= needTime)//可以刷新
			{
				// The count is set, not incremented: a first refresh made at or after the entry-2
				// hour records 2, which also uses up the second refresh.
				if (curHour < CommonConfig.GoldPresentRefreshTime[2])
				{
					player.SetDailyRecord(RecordType.GoldPresentReTimes, 1);
				}
				else
				{
					player.SetDailyRecord(RecordType.GoldPresentReTimes, 2);
				}
				player.SetDailyRecord(RecordType.GoldPresentBuyTimes0, 0);
				player.SetDailyRecord(RecordType.GoldPresentBuyTimes1, 0);
				player.SetDailyRecord(RecordType.GoldPresentBuyTimes2, 0);
			}
			return ResponseUtil.SuccessTask();
		}
	}

	public class CMD_GOLD_PRESENT_BUY_All : RoleCommand
	{
		public override ushort GetMsgID() => 8602;
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int index = args.QueryInt("index");
			int buyNum = args.QueryInt("n");
			if (index < 0 || index >= CommonConfig.GoldPresentNeed.Length || buyNum <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// Purchases are capped at the slot's remaining count: asking for 5 with 3 left buys 3,
			// at 3 times the unit cost.
			int canBuyNum = Math.Min(player.Role.GetGoldPresentNum(index), buyNum);
			int costDiamond = CommonConfig.GoldPresentNeed[index] * canBuyNum;
			
			bool canbuy = canBuyNum > 0 && player.CheckDiamond(costDiamond);
			if (canbuy)
			{
				var data_ = new DData();
				player.UseDiamond(costDiamond, "金币馈赠");
				int baseGold = player.Role.GetGoldPresentGold(index);
				int gold = 0;
				for (int i = 0; i < canBuyNum; i++)
				{
					int goldOne = baseGold;
					using RandomX random = RandomX.Get(DateMgr.Game.Now + i);
					int rate = random.Select(1, 100);
					if (rate <= CommonConfig.GoldPresentCritica[0])
						goldOne = goldOne * CommonConfig.GoldPresentCritica[1];

					gold += goldOne;
					player.Role.SetGoldPresentNum(index);
					player.Role.AddDailyTaskProg(20);
				}
				player.GiveBonus(1001, gold, "金币馈赠", 1);
				data_.Set("n", gold);
				return data_;
			}
			return ResponseUtil.Success;
		}
	}
}
