/*
 * Settles a tower stage battle. It checks the stage config and unlock, then takes the battle
 * record stored for a jump or queries one, and rejects a client win flag that disagrees with it.
 * It then clears the stored battle. On a win it merges the star bits and grants the bonuses for
 * newly earned stars.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		private async static ETTask<DData> __TohnoTower_Finish(ThemeComponent self, Role role, DData args)
		{
			const BattleType type = BattleType.TohnoTower;
			var isWin = args.QueryBoolean("isWin", false);
			var id = args.QueryInt("id", 0);
			var stage = args.QueryInt("no", 0);
			var starFlag = args.QueryInt("B", 0);
			var theme = role.GetTheme<ThemeTohnoTower>(id);
			var config = theme.GetConfig(stage);
			if (config == null)
			{
				return role.Player.CommonError(type, "Data_Error");
			}
			if (!theme.CheckTohnoTowerUnlock(stage))
			{
				return role.Player.CommonError(type, "Activity_Locked");
			}
			var isJump = args.QueryBoolean("isJump", false);
			var battleDb = isJump ? role.Player.GetBattleDb(type) : null;
			// A jump with no stored record falls back to the query, and a null result skips the
			// comparison below.
			if (battleDb == null)
			{
				battleDb = await BattleHelper.QueryBattleAuto(type, role.Player, args);
				if (battleDb != null && !battleDb.IsSuccess())
				{
					return role.Player.CommonError(type, battleDb);
				}
			}
			if (battleDb != null && battleDb.QueryBoolean("iswin", false) != isWin)
			{
				return role.Player.CommonError(type, "Battle_NotMatch");
			}
			role.Player.RemoveBattle(type);
			var rst = new DData();
			if (isWin)
			{
				// Each win decrements ProgValue2.
				--theme.ProgValue2;
				var oldValue = theme.GetTohnoTowerFlagValue(stage);
				var oldCount = oldValue.GetBitsCount();
				var newValue = 0;
				// Only the low three bits are merged, e.g. old 0b001 and flag 0b110 give 0b111.
				for (int i = 0; i < 3; i++)
				{
					newValue.SetBit(i, oldValue.CheckBit(i) || starFlag.CheckBit(i));
				}
				var newCount = newValue.GetBitsCount();
				// A stage that already has three stars grants nothing further.
				if (oldCount != 3)
				{
					var bonuses = config.GetBonusInfos();
					var isChanged = false;
					// Bonuses are indexed by star count, so going from 1 to 3 stars grants
					// bonuses[1] and bonuses[2].
					for (int i = oldCount; i < newCount; i++)
					{
						if (bonuses.Count > i)
						{
							role.Player.GiveBonus(bonuses[i].Type, bonuses[i].ClassId, bonuses[i].Amount, "远野之战");
							isChanged = true;
						}
					}
					// The merged flag is saved only when some bonus was granted, so stars without
					// a matching bonus entry are not recorded.
					if (isChanged)
					{
						var bonus = role.ExportBonus();
						rst.Set("bonus", bonus);
						theme.SetTohnoTowerFlagValue(stage, newValue);
					}
				}
			}
			rst.Set("isWin", isWin);
			return rst;
		}
	}
}
