/*
 * Handles message 6055, which picks a race from NormalRace and stores it in daily record 1014. It
 * charges 200 diamonds unless the player's free race-draw unlock applies.
 */
using ETModel;
using System;

namespace ETHotfix
{
	[RoleCommand(6055, needLock: true)]
	public class CMD_DRAW_RACE_UNLOCK : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6055;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int race = args.QueryInt("race", 0);
			if (!CollectionUtil.Instance.NormalRace.Contains(race))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// When the free unlock applies, no diamonds are checked or spent.
			if (!player.IsFreeRaceDrawUnlock())
			{
				if (!player.CheckDiamond(200))
				{
					return ResponseUtil.CommonError("NotEnough_Diamond");
				}
				player.UseDiamond(200, "势力抽卡解锁");
			}
			player.SetDailyRecord(1014, race);
			return ResponseUtil.Success;
		}
	}
}
