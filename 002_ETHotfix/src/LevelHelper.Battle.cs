using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A main-line level's pass rewards as the GM level jump pays them (the level row's Gold, Exp,
	/// UnitExp and bonus items), and the trial tower's per-level reward tables.
	/// </summary>
	public partial class LevelHelper
	{
		public int GetLevelGold(int chapter, int level)
		{
			return GetLevel(chapter, level)?.Gold ?? 0;
		}

		public int GetLevelExp(int chapter, int level)
		{
			return GetLevel(chapter, level)?.Exp ?? 0;
		}

		public int GetLevelUnitExp(int chapter, int level)
		{
			return GetLevel(chapter, level)?.UnitExp ?? 0;
		}

		/// <summary>
		/// 关卡等级限制: the castle level a main-line level needs before its battle starts, 0 for
		/// none (the level row's "LimitLevel" column; the column name is guessed).
		/// </summary>
		public int GetLimitLevel(int chapter, int level)
		{
			return GetLevel(chapter, level)?.QueryInt("LimitLevel") ?? 0;
		}

		/// <summary>
		/// The level's bonus items; empty for none.
		/// </summary>
		public List<ExtItem> GetExtItems(int chapter, int level)
		{
			List<ExtItem> items = new List<ExtItem>();
			LevelConfig config = GetLevel(chapter, level);
			if (config == null)
				return items;
			foreach (BonusInfo bonus in config.GetBonusInfos())
			{
				items.Add(new ExtItem { ItemId = bonus.ClassId, Amount = bonus.Amount });
			}
			return items;
		}

		/// <summary>
		/// A trial tower reward (CommonConfig.TowerBattleGold, TowerBattleDust, TowerBattleUnitExp) at a
		/// level: the table is taken as one amount per level from level 1 (a guess; nothing shows its
		/// layout), 0 past its end.
		/// </summary>
		public int GetTowerRewardNum(int[] table, int level)
		{
			return table != null && level >= 1 && level <= table.Length ? table[level - 1] : 0;
		}
	}
}
