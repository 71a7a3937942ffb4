/*
 * Computes equipment set-attribute bonuses from a list of equipment. Each GetEquipGroupAttrs
 * overload filters items by quality and counts pieces per quality key in pooled dictionaries. It
 * then hands the counts to CalculateAttr, which finds rows by piece count and quality through
 * GetConfig and BuildKey and keeps one bonus per Group. The pooled dictionaries and the shared
 * qualityKeys list are always returned to Pools in a finally block.
 */
using ETModel;
using System;
using System.Collections.Generic;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备组合属性
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipGroupAttrConfigCategory : ACategory<EquipGroupAttrConfig>
	{
		//---data-start---
		public static List<string> s_AttrTypes = new List<string> { "G_HpPercent", "G_AtkPercent", "G_DefendPercent" };
		//---data-end---

		// 构造函数
		public EquipGroupAttrConfigCategory()
		{
			//---init-start---
			//---init-end---
		}

		//---func-start---
		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipGroupAttrConfigCategory Instance;

		/// <summary>
		/// Resonance equips count only toward everyQualityCounts, and only at Gold or higher. Other
		/// equips always count toward comboQualityCounts and, at Gold or higher, toward
		/// everyQualityCounts as well. A Gold-or-higher piece with Star above 1 uses the key
		/// Quality * 10 + Star - 1, so quality 4 at Star 3 counts under 42 instead of 4.
		/// </summary>
		public Dictionary<string, (Fix64 value, int quality, int count)> GetEquipGroupAttrs(List<HeroEquipEns> equips)
		{
			var result = new Dictionary<string, (Fix64 value, int quality, int count)>();
			if ((equips?.Count ?? 0) <= 0)
			{
				return result;
			}
			var comboQualityCounts = Pools.GetDict<int, int>();
			var everyQualityCounts = Pools.GetDict<int, int>();
			var qualityKeys = Pools.GetList<int>();
			bool isChase = false;
			int chaseCount = 0;
			try
			{
				foreach (var equip in equips)
				{
					var itemConfig = ItemConfigCategory.Instance.Get(equip.ClassId);
					if (SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(itemConfig.Quality, 23))
					{
						continue;
					}
					if (equip is ResonanceEquipEns resonanceEquip)
					{
						if (!(itemConfig.Quality.IsQualitySmaller(Quality.Gold)))
						{
							isChase = true;
							if (itemConfig.Quality.IsQualityGreaterOrEqual(Quality.Gold)
							    && equip.Star > 1)
							{
								++chaseCount;
								everyQualityCounts.AddValue(itemConfig.Quality * 10 + equip.Star - 1, 1);
							}
							else
							{
								++chaseCount;
								everyQualityCounts.AddValue(itemConfig.Quality, 1);
							}
						}
					}
					else
					{
						if (itemConfig.Quality.IsQualityGreaterOrEqual(Quality.Gold) && equip.Star > 1)
						{
							++chaseCount;
							comboQualityCounts.AddValue(itemConfig.Quality * 10 + equip.Star - 1, 1);
							everyQualityCounts.AddValue(itemConfig.Quality * 10 + equip.Star - 1, 1);
						}
						else
						{
							if (itemConfig.Quality.IsQualityGreaterOrEqual(Quality.Gold))
							{
								++chaseCount;
								everyQualityCounts.AddValue(itemConfig.Quality, 1);
							}
							comboQualityCounts.AddValue(itemConfig.Quality, 1);
						}
					}
				}
				// When at least one resonance piece is Gold or higher and more than two pieces in
				// all are Gold or higher, comboQualityCounts is emptied. When no resonance piece
				// reaches Gold, everyQualityCounts is emptied instead.
				if (isChase && chaseCount > 2)
				{
					comboQualityCounts.Clear();
				}
				if (!isChase)
				{
					everyQualityCounts.Clear();
				}
				CalculateAttr(comboQualityCounts, result, qualityKeys);
				CalculateAttr(everyQualityCounts, result, qualityKeys);
			}
			finally
			{
				Pools.Release(qualityKeys);
				Pools.Release(everyQualityCounts);
				Pools.Release(comboQualityCounts);
			}
			return result;
		}

		/// <summary>
		/// Sorts the keys by GetQualityScore, then turns each key's count into a running total over
		/// the keys sorted before it; with sorted counts {A:2, B:1}, B becomes 3. Walking back from
		/// the last key, it tries every piece count from that total down to 2. For each row that
		/// exists, it writes Value / 100 with that quality and count when the Group is new or its
		/// stored value is less than the row's Value.
		/// </summary>
		private void CalculateAttr(Dictionary<int, int> qualityCounts, Dictionary<string, (Fix64 value, int quality, int count)> attrs, List<int> qualityKeys)
		{
			qualityKeys.Clear();
			qualityKeys.AddRange(qualityCounts.Keys);
			qualityKeys.SortQ(GetQualityScore, false);
			for (int i = 1, count = qualityKeys.Count; i < count; i++)
			{
				qualityCounts[qualityKeys[i]] += qualityCounts[qualityKeys[i - 1]];
			}
			for (int i = qualityKeys.Count; i > 0; i--)
			{
				var quality = qualityKeys[i - 1];
				var count = qualityCounts[quality];
				for (int j = count; j >= 2; j--)
				{
					var config = GetConfig(j, quality);
					if (config == null)
					{
						continue;
					}
					if (!attrs.ContainsKey(config.Group) || attrs[config.Group].value < config.Value)
					{
						attrs[config.Group] = (config.Value/Fix64.hundred, quality, j);
					}
				}
			}
		}

		/// <summary>
		/// Does the same counting over raw DData equipment, using only comboQualityCounts. The item
		/// id comes from EquipId, falling back to ClassId, and items not found are skipped. The
		/// Star-based key, read from the st field, is used only when the quality equals Gold
		/// exactly.
		/// </summary>
		public Dictionary<string, (Fix64 value, int quality, int count)> GetEquipGroupAttrs(List<DData> allEquips)
		{
			var result = new Dictionary<string, (Fix64 value, int quality, int count)>();
			if ((allEquips?.Count ?? 0) <= 0)
			{
				return result;
			}
			var comboQualityCounts = Pools.GetDict<int, int>();
			var qualityKeys = Pools.GetList<int>();
			try
			{
				foreach (var equip in allEquips)
				{
					var itemConfig = ItemConfigCategory.Instance.Get(equip.QueryInt("EquipId"));
					if (itemConfig == null)
					{
						itemConfig = ItemConfigCategory.Instance.Get(equip.QueryInt("ClassId"));
					}
					if (itemConfig == null)
					{
						continue;
					}
					if (SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(itemConfig.Quality, 23))
					{
						continue;
					}
					if (itemConfig.Quality == (int)Quality.Gold && equip.QueryInt("st") > 1)
					{
						comboQualityCounts.AddValue(itemConfig.Quality * 10 + equip.QueryInt("st") - 1, 1);
					}
					else
					{
						comboQualityCounts.AddValue(itemConfig.Quality, 1);
					}
				}
				CalculateAttr(comboQualityCounts, result, qualityKeys);
			}
			finally
			{
				Pools.Release(qualityKeys);
				Pools.Release(comboQualityCounts);
			}
			return result;
		}

		public EquipGroupAttrConfig GetConfig(int need, int quality)
		{
			int id = BuildKey(quality, need);
			return Get(id);
		}

		/// <summary>
		/// Example: need 3 with plain quality 4 gives 300 + 40 = 340, and with the Star key 42 it
		/// gives 342.
		/// </summary>
		private int BuildKey(int quality, int need)
		{
			return need * 100 + (quality > 10? quality : quality * 10);
		}

		/// <summary>
		/// Every key passed in, Star-based keys included, is looked up in CollectionUtil's
		/// Quality2Index.
		/// </summary>
		private ulong GetQualityScore(int quality)
		{
			ulong score = 0;
			score.SetSortValueBits(0, 20, SingleComponent<CollectionUtil>.Instance.Quality2Index[quality]);
			return score;
		}


		//---func-end---
        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipGroupAttrConfig);
        public override string ConfigFile => "Equip/EquipGroupAttrConfig";

        /// <summary>
        /// 初始化完成时调用
        /// </summary>
        public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
