/*
 * Handles message 6054, a race draw paid with item 1203 after DrawHelper.CheckDraw accepts the
 * count. Pity counters are copied from DrawInfo into a DrawParam, TryDrawRace advances them, and
 * they are written back. Dimming races use their own two counters with a second guard of 7, while
 * other races use one counter with the guard from config 1. Every draw also pays fixed extras in
 * proportion to count.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(6054, needLock: true)]
	public class CMD_DRAW_RACE_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6054;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			Role role = player.Role;
			int count = args.QueryInt("num", 0);
			// CheckDraw returns an error key, or null when the draw may proceed.
			string error = DrawHelper.Instance.CheckDraw(role, count, DrawType.Race);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			int race = args.QueryInt("race", 0);
			role.CostItem(1203, count, "势力抽卡");
			player.AddGlobalAttrRecord(GlobalAttrRequire.UseDrawToken, count);
			int normalTimes = 0;
			int normalGuard = 0;
			int specialTimes = 0;
			int specialGuard = 0;
			if (CollectionUtil.Instance.IsDimmingRace(race))
			{
				normalTimes = role.DrawInfo.GuardDimmingRaceTimes;
				// For dimming races the normal guard applies only once player record 22 exists;
				// without that record 0 is passed.
				normalGuard = (player.HasRecord(22) ? DrawRacePropConfigCategory.Instance.Get(2).GuardTimes : 0);
				specialTimes = role.DrawInfo.GuardDimmingStoneTimes;
				specialGuard = 7;
			}
			else
			{
				normalTimes = role.DrawInfo.GuardRaceTimes;
				normalGuard = DrawRacePropConfigCategory.Instance.Get(1).GuardTimes;
			}
			DrawParam drawParam = new DrawParam(normalTimes, normalGuard);
			drawParam.SetExtra(race, HornType.DrawPurple);
			drawParam.SpecialTimes = specialTimes;
			drawParam.SpecialGuard = specialGuard;
			// drawParam is passed by ref, so the counters it advances can be copied back into
			// DrawInfo below.
			DData result = role.TryDrawRace(count, ref drawParam, "势力抽卡", (UnitRace)race);
			if (CollectionUtil.Instance.IsDimmingRace(race))
			{
				role.DrawInfo.GuardDimmingRaceTimes = drawParam.NormalTimes;
				role.DrawInfo.GuardDimmingStoneTimes = drawParam.SpecialTimes;
			}
			else
			{
				role.DrawInfo.GuardRaceTimes = drawParam.NormalTimes;
			}
			role.DrawInfo.TotalRaceTimes += count;
			role.RefreshTaskProg(1036);
			// Example: num 10 gives 200 of item 1070, 10 of item 1048 and 200 of item 1179, and
			// each amount is also returned in the reply.
			int accuRace = count * 20;
			role.GiveBonus(1070, accuRace, "势力抽卡");
			result.Add("accurace", accuRace);
			role.GiveBonus(1048, count, "势力抽卡");
			result.Add("coin", count);
			int p1 = count * 20;
			role.GiveBonus(1179, p1, "势力抽卡");
			result.Add("p1", p1);
			role.AddDailyTaskProg(6, count);
			role.AddWeeklyTaskProg(2001, count);
			role.AddThemeProg(4, count);
			role.AddThemeProg(85, count);
			return result;
		}
	}
}
