using System;
using ETModel;

namespace ETHotfix
{
	public static class CompareUtil
	{
		/// <summary>
		/// Whether the flags share a bit, e.g. Is(type, ItemType.Gem | ItemType.PetSkill) holds for
		/// either of the two.
		/// </summary>
		public static bool Is<T>(T value, T flags) where T : struct, Enum
		{
			return (Convert.ToInt64(value) & Convert.ToInt64(flags)) != 0;
		}

		// The sort keys below order ascending (SortQ's default): the better unit gets the smaller key.

		/// <summary>
		/// 等级排序: higher level first, then higher quality, then the smaller unit id.
		/// </summary>
		public static ulong EnsSortLevel(UnitEns ens)
		{
			ulong key = 0;
			key.SetSortValueBits(40, 12, ens.Level, true);
			key.SetSortValueBits(30, 10, SingleComponent<CollectionUtil>.Instance.GetQualityNo(ens.Quality), true);
			key.SetSortValueBits(0, 30, ens.UnitId);
			return key;
		}

		/// <summary>
		/// 品质排序: higher quality first, then higher level, then the smaller unit id.
		/// </summary>
		public static ulong EnsSortQuality(UnitEns ens)
		{
			ulong key = 0;
			key.SetSortValueBits(42, 10, SingleComponent<CollectionUtil>.Instance.GetQualityNo(ens.Quality), true);
			key.SetSortValueBits(30, 12, ens.Level, true);
			key.SetSortValueBits(0, 30, ens.UnitId);
			return key;
		}

		/// <summary>
		/// 战力排序: higher power first, then the smaller unit id.
		/// </summary>
		public static ulong EnsSortPower(UnitEns ens)
		{
			ulong key = 0;
			key.SetSortValueBits(24, 40, ens.Power, true);
			key.SetSortValueBits(0, 24, ens.UnitId);
			return key;
		}

		/// <summary>
		/// The heroes of the resonance: higher level first, then higher quality (UnitContainerExtension.GetMaxLevelHeroes
		/// takes the first ones and the level of the last taken).
		/// </summary>
		public static ulong ResonateScoreSort(UnitEns ens)
		{
			return EnsSortLevel(ens);
		}

		/// <summary>
		/// By unit id.
		/// </summary>
		public static ulong SortUnitId(UnitEns ens)
		{
			return (ulong) ens.UnitId;
		}

		/// <summary>
		/// The holy items of the resonance, sorted descending (ResonanceInfoExtension): by level, a hero without
		/// its item (-1) below level 0, then by id.
		/// </summary>
		public static ulong HolyItemScoreSort(Role role, (int id, int level) item)
		{
			ulong key = 0;
			key.SetSortValueBits(32, 20, item.level + 1L);
			key.SetSortValueBits(0, 32, item.id);
			return key;
		}
	}
}
