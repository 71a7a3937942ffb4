/*
 * Handles message 6052, the main draw of 1 or 10. Payment uses the day's free single draw first,
 * then item 1201, then diamonds (250 or 2200). It builds a DrawParam from DrawInfo counters plus
 * several special cases: the first single draw, the tutorial ten-draw, SSS pity scaled by total
 * draws, team SSS units and a periodic four-orange ten-draw. It then runs Role.TryDraw, writes the
 * advanced counters back and updates totals, score, task progress and records.
 * AutoUpFirstFreeDrawUnit may then put unit 12005 into the team.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	[RoleCommand(6052, needLock: true)]
	public class CMD_DRAW_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6052;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (player.UnitContainer.GetHerosCount() >= player.GetHeroBagLimit())
			{
				return ResponseUtil.CommonError("Unit_HeroBagFull");
			}
			int count = args.QueryInt("num", 0);
			bool isTutorial = args.QueryBoolean("isTutorial", defaultValue: false);
			switch (count)
			{
			case 1:
			case 10:
			{
				int costCount = count;
				// costCount 0 marks a free draw, and only a single draw can be free.
				if (count == 1 && player.Daily.FreeDrawTimes < player.GetTotalDailyFreeDraw())
				{
					costCount = 0;
				}
				// The client's tutorial flag is kept only while the matching record (4 for a
				// single draw, 10 for a ten-draw) is not yet set.
				if (isTutorial)
				{
					if (count == 1)
					{
						isTutorial = !player.HasRecord(4);
					}
					else
					{
						isTutorial = !player.HasRecord(10);
					}
				}
				long itemNum = player.GetItemNum(1201);
				if (itemNum < costCount)
				{
					// When tokens fall short, diamonds pay for the whole draw and no tokens are
					// taken, even if some are held.
					int diamondCost = ((count == 10) ? 2200 : 250);
					if (player.CheckDiamond(diamondCost))
					{
						player.UseDiamond(diamondCost, "抽卡");
						player.AddGlobalAttrRecord(GlobalAttrRequire.UseDrawToken, count);
					}
					else
					{
						return ResponseUtil.CommonError("Draw_NotEnough_Token");
					}
				}
				else if (costCount > 0)
				{
					player.CostItem(1201, costCount, "抽卡");
					player.AddGlobalAttrRecord(GlobalAttrRequire.UseDrawToken, count);
				}
				else
				{
					player.Daily.FreeDrawTimes++;
				}
				Role role = player.Role;
				// Example: 59 total draws passes 10 as the second DrawParam argument, and 60
				// passes 20.
				int extraProp = (role.DrawInfo.TotalNormalTimes < 60) ? 10 : 20;
				DrawParam drawParam = new DrawParam(role.DrawInfo.GuardNormalTimes, extraProp);
				drawParam.SetExtra(0, HornType.DrawPurple, costCount == 0);
				bool isFirstSingleDraw = false;
				// The first single draw ever sets SpecialCard 12005 with guard 1, and record 4
				// ensures this happens only once.
				if (count == 1 && !role.HasRecord(4))
				{
					drawParam.SpecialCard = 12005;
					drawParam.SpecialGuard = 1;
					role.SetRecord(4, true);
					isFirstSingleDraw = true;
				}
				int totalNormalTimes = role.DrawInfo.TotalNormalTimes;
				// A tutorial ten-draw caps MaxQuality at 2 and disables the normal guard; the
				// first time, card 14003 gets a random guard from 1 to 10.
				if (isTutorial && count == 10)
				{
					drawParam.MaxQuality = 2;
					drawParam.NormalGuard = 0;
					if (!role.HasRecord(10))
					{
						drawParam.SpecialCard = 14003;
						drawParam.SpecialGuard = RandomX.I.Next(count) + 1;
						role.SetRecord(10, true);
					}
				}
				drawParam.DimmingTimes = role.DrawInfo.DimmingNormalTimes;
				drawParam.DimmingGuard = 400;
				// Both branches read the same counter and differ only in the guard: 100 up to 500
				// total draws and 150 after that.
				if (totalNormalTimes <= 500)
				{
					drawParam.OrangeSSSTimes = role.DrawInfo.OrangeSSSNormalTimes;
					drawParam.OrangeSSSGuard = 100;
				}
				else
				{
					drawParam.OrangeSSSTimes = role.DrawInfo.OrangeSSSNormalTimes;
					drawParam.OrangeSSSGuard = 150;
				}
				// While the SSS counter still equals the total draw count and at least 80 draws
				// were made, OrangeSSSProps is 30 for 80–90 and 40 for 91–99. From 100 on it is
				// not set here.
				if (role.DrawInfo.OrangeSSSNormalTimes == totalNormalTimes && totalNormalTimes >= 80)
				{
					if (totalNormalTimes <= 90)
					{
						drawParam.OrangeSSSProps = 30;
					}
					else if (totalNormalTimes < 100)
					{
						drawParam.OrangeSSSProps = 40;
					}
				}
				// Between 160 and 800 total draws, each team unit whose config has ExDrawType.SSS
				// gets an extra prop of 30.
				if (totalNormalTimes >= 160 && totalNormalTimes <= 800)
				{
					TeamEns team = role.GetTeam();
					if (team != null)
					{
						List<int> unitIds = new List<int>(team.ID2Unit.Keys);
						for (int i = 0; i < unitIds.Count; i++)
						{
							int unitId = unitIds[i];
							UnitConfig unitConfig = UnitConfigCategory.Instance.Get(unitId);
							if (unitConfig != null && unitConfig.GetUnitExDrawType() == ExDrawType.SSS)
							{
								drawParam.AddExtProp(unitId, 30);
							}
						}
					}
				}
				if (count >= 10)
				{
					drawParam.AccuPurple = true;
				}
				// The threshold for the four-orange ten-draw is rolled between 700 and 3000 with a
				// per-actor RandomX, and only while record 20 is unset.
				if (player.DrawInfo.TenDrawFourOrangeRandomTimes == 0 && !player.HasRecord(20))
				{
					using (RandomX randomX = RandomX.Get(player.ActorId))
					{
						player.DrawInfo.TenDrawFourOrangeRandomTimes = randomX.Select(700, 3000);
					}
				}
				// Once total draws reach the threshold, a ten-draw marks 4 of its 10 positions,
				// sets record 20 and rolls the next threshold shifted by 3000 per trigger.
				// Example: after the first trigger the next one lies between 3700 and 6000.
				if (count >= 10 && totalNormalTimes >= player.DrawInfo.TenDrawFourOrangeRandomTimes)
				{
					drawParam.TaskSpecialTenDraw = true;
					drawParam.TaskSpecialIndexArr = RandomX.I.SelectItems<int>(new int[10]
					{
						0,
						1,
						2,
						3,
						4,
						5,
						6,
						7,
						8,
						9
					}, 4).ToArray();
					player.SetRecord(20, true);
					player.DrawInfo.TenDrawFourOrangeTotalTimes++;
					int baseTimes = player.DrawInfo.TenDrawFourOrangeTotalTimes * 3000;
					player.DrawInfo.TenDrawFourOrangeRandomTimes = RandomX.I.Select(baseTimes + 700, baseTimes + 3000);
				}
				DData result = role.TryDraw(DrawType.None, count, ref drawParam, "抽卡");
				// Runs only after TryDraw, and only for the first single draw with newTutorial
				// set.
				if (isFirstSingleDraw && args.QueryBoolean("newTutorial", defaultValue: false))
				{
					AutoUpFirstFreeDrawUnit(player);
				}
				role.DrawInfo.GuardNormalTimes = drawParam.NormalTimes;
				role.DrawInfo.OrangeSSSNormalTimes = drawParam.OrangeSSSTimes;
				role.DrawInfo.DimmingNormalTimes = drawParam.DimmingTimes;
				role.DrawInfo.TotalNormalTimes += count;
				// itemNum and costCount still hold their values from before payment, so this
				// repeats the payment choice. Free draws are counted as token draws.
				if (itemNum < costCount)
				{
					role.DrawInfo.TotalNormalDiamondTimes += count;
				}
				else
				{
					role.DrawInfo.TotalNormalTokenTimes += count;
				}
				role.RefreshTaskProg(1049);
				role.DrawInfo.AccuScore += DrawAccuConfig.GetDrawScore(DrawType.None, count);
				role.AddDailyTaskProg(6, count);
				role.AddWeeklyTaskProg(2001, count);
				role.AddThemeProg(3, count);
				role.AddThemeProg(84, count);
				// Record 1004 counts single draws and record 1005 counts ten-draws.
				role.AddRecord((count == 1) ? 1004 : 1005, 1);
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

		/// <summary>
		/// Places the first normal unit of id 12005 that the player owns into a free team slot for
		/// its unit type. It does nothing when there is no team, the team already holds 12005, the
		/// config or unit list is missing, or no slot is free.
		/// </summary>
		private static void AutoUpFirstFreeDrawUnit(Player player)
		{
            int unitId = 12005;
            TeamEns team = player.Role.GetTeam();
            if (team == null || team.HasUnitId(unitId)) {
                return;
            }
            UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
            if (config == null) {
                return;
            }
            List<long> unitList = player.GetUnitList(unitId);
            if (unitList == null) {
                return;
            }

            foreach (long unitID in unitList) {
                UnitEns unit = player.GetUnit(unitID);
                if (unit != null && unit.IsNormal()) {
				    int availableSlot = team.GetAvailableSlot(config.UnitType);
				    // A slot of 0 means none is available, so no unit is placed.
				    if (availableSlot == 0) {
					    return;
				    }
				    team.UnitUp(availableSlot, unit);
                    break;
			    }
            }
		}
	}
}
