/*
 * Handles message 6058, a draw of 1 or 10 paid with item 1071. A single draw is free while the
 * day's free normal draws are below the player's allowance. After payment it runs Role.TryDraw
 * with DrawType.Normal, updates totals, accumulated score and task progress, and adds any pending
 * bonus under rewards.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(6058, needLock: true)]
	public class CMD_DRAW_NORMAL : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6058;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			// Rejects the request before num is read when the hero bag is already at its limit.
			if (player.UnitContainer.GetHerosCount() >= player.GetHeroBagLimit())
			{
				return ResponseUtil.CommonError("Unit_HeroBagFull");
			}
			int count = args.QueryInt("num", 0);
			switch (count)
			{
			case 1:
			case 10:
			{
				int costCount = count;
				if (count == 1 && player.Daily.FreeNormalDrawTimes < player.GetTotalDailyFreeNormalDraw())
				{
					costCount = 0;
				}
				long itemNum = player.GetItemNum(1071);
				// A free draw has costCount 0, so it passes this check whatever the token balance.
				if (itemNum < costCount)
				{
					return ResponseUtil.CommonError("Draw_NotEnough_Token");
				}
				if (costCount > 0)
				{
					player.CostItem(1071, costCount, "普通抽卡");
					player.AddGlobalAttrRecord(GlobalAttrRequire.UseDrawToken, count);
				}
				else
				{
					player.Daily.FreeNormalDrawTimes++;
				}
				Role role = player.Role;
				DrawParam drawParam = new DrawParam(0, 0);
				// The last argument tells the draw parameters whether this draw was free.
				drawParam.SetExtra(70, HornType.DrawPurple, costCount == 0);
				DData result = role.TryDraw(DrawType.Normal, count, ref drawParam, "普通抽卡");
				// Totals and task progress grow by count for free draws as well as paid ones.
				role.DrawInfo.TotalNormalDrawTimes += count;
				role.RefreshTaskProg(1049);
				role.DrawInfo.AccuScore += DrawAccuConfig.GetDrawScore(DrawType.Normal, count);
				role.AddDailyTaskProg(6, count);
				role.AddWeeklyTaskProg(2001, count);
				if (costCount == 0)
				{
					player.AddGlobalAttrRecord(GlobalAttrRequire.FreeDraw, count);
				}
				DData bonus = role.ExportBonus();
				if (bonus != null)
				{
					result.Add("rewards", bonus);
				}
				return result;
			}
			default:
				return ResponseUtil.CommonError("Data_Error");
			}
		}
	}
}
