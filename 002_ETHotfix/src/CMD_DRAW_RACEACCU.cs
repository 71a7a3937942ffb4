/*
 * Handles message 6057, a single race draw that spends item 1070. For races that CollectionUtil
 * treats as dimming, a flag in DrawInfo controls a 70% chance of the fixed bonus 1520, and the
 * flag is rewritten after every dimming draw. All other results come from DrawHelper.RaceDrawAccu,
 * which also receives whether slot 201 is unlocked.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(6057, needLock: true)]
	public class CMD_DRAW_RACEACCU : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6057;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (player.UnitContainer.GetHerosCount() >= player.GetHeroBagLimit())
			{
				return ResponseUtil.CommonError("Unit_HeroBagFull");
			}
			Role role = player.Role;
			int race = args.QueryInt("race", 0);
			if (!player.IsUnlock(99))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}
			if (race == 0)
			{
				return ResponseUtil.CommonError("Draw_RaceNoSelect");
			}
			int raceDrawAccuCost = DrawHelper.Instance.GetRaceDrawAccuCost(race);
			if (player.GetItemNum(1070) < raceDrawAccuCost)
			{
				return ResponseUtil.CommonError("Draw_RaceDrawAccu_Cost");
			}
			bool isDimmingRace = CollectionUtil.Instance.IsDimmingRace(race);
			// Example: flag true, dimming race, roll 42 → bonus 1520, and the flag becomes false,
			// so the next dimming draw always goes through RaceDrawAccu and sets the flag true
			// again.
			bool giveFixedBonus = role.DrawInfo.GetAccuRaceNormal() && isDimmingRace && RandomX.I.Next(100) < 70;
			int bonusId = 0;
			if (giveFixedBonus)
			{
				bonusId = 1520;
			}
			else
			{
				bool isHyperUnlock = role.IsSlotUnlock(201);
				bonusId = DrawHelper.Instance.RaceDrawAccu(player, race, isHyperUnlock, RandomX.I);
				// A non-positive id from the helper ends the request before any bonus is given or
				// item spent.
				if (bonusId <= 0)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
			}
			if (isDimmingRace)
			{
				role.DrawInfo.SetAccuRaceNormal(!giveFixedBonus);
			}
			// The bonus is granted and logged before the cost is taken, and the log receives
			// AccuRace before it is incremented below.
			player.GiveBonus(bonusId, 1, "晶核招募", 0);
			DA.LogDraw(player, RadixHelper.UID(IdGenerater.GenerateId()), 10 + race, 1, null, role.DrawInfo.AccuRace, bonusId, false, 0, 0);
			role.CostItem(1070, raceDrawAccuCost, "晶核招募");
			role.DrawInfo.AccuRace++;
			DData result = new DData();
			DData value = role.ExportBonus();
			result.Set("bonus", value);
			return result;
		}
	}
}
