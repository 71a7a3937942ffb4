/*
 * Loads the unit quality table and indexes its rows by Force and then by Quality, so the helpers
 * can look up a row from a unit's force and a quality number. A unit's force, default quality and
 * type come from UnitConfigCategory.Instance, and several helpers fall back to 1 when the unit id
 * is unknown. From that index it derives a unit's maximum quality and level, clamps a chosen
 * quality or level, maps a level to the quality that allows it, and returns stat multipliers and
 * coin values. Instance is assigned in EndInit.
 */
namespace ETHotfix
{
	using System.Collections.Generic;
	using System;
	using ETModel;
	using Property = System.Collections.Generic.Dictionary<string, string>;

	[Config(ETModel.ConfigType.Client)]
	public class UnitQualityConfigCategory: ACategory<UnitQualityConfig>
	{
		private Dictionary<UnitForce, Dictionary<int, UnitQualityConfig>> m_Sort2Force;
		public static UnitQualityConfigCategory Instance;
		/// <summary>
		/// Add throws on a second row with the same Force and Quality, so each pair must be unique
		/// in the table.
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Sort2Force = new Dictionary<UnitForce, Dictionary<int, UnitQualityConfig>>();
			dict.Foreach((key, value)=>
			{
				if (!m_Sort2Force.ContainsKey(value.Force))
				{
					m_Sort2Force.Add(value.Force, new Dictionary<int, UnitQualityConfig>());
				}
				m_Sort2Force[value.Force].Add(value.Quality, value);
			});
		}

		public UnitQualityConfig GetConfig(UnitForce force, int quality)
		{
			return m_Sort2Force.Get(force, quality);
		}

		public Dictionary<int, UnitQualityConfig> GetConfigs(UnitForce force)
		{
			if (m_Sort2Force.TryGetValue(force, out var values))
			{
				return values;
			}
			return null;
		}

		/// <summary>
		/// An unknown unit id falls back to the row whose key is 1.
		/// </summary>
		public UnitQualityConfig GetConfigByUnitId(int unitId)
		{
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			if (unitCfg == null)
			{
				return Get(1);
			}
			var quality = unitCfg.Quality;
			return GetConfig(unitCfg.GetUnitForce(), quality);
		}

		public int GetMaxLevel(int unitId)
		{
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			if (unitCfg == null) return 1;
			return GetMaxLevelByQuality(unitCfg.GetUnitForce(), GetMaxQuality(unitId));
		}

		/// <summary>
		/// Combines the position that CollectionUtil reports for a quality with an extra step:
		/// position 3 and exQuality 2 give 32.
		/// </summary>
		public int GetQualityNo(int quality, int exQuality = 0)
		{
			var pos = CollectionUtil.Instance.GetQualityNo(quality, false);
			return pos * 10 + exQuality;
		}

		public int GetMaxLevelByQuality(int unitId, int quality)
		{
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			if (unitCfg == null) return 1;
			return GetConfig(unitCfg.GetUnitForce(), quality)?.LvUpper ?? 1;
		}

		public int GetMaxLevelByQuality(UnitForce force, int quality)
		{
			return GetConfig(force, quality)?.LvUpper ?? 1;
		}

		/// <summary>
		/// 获取初始生命灵图的品质.
		/// </summary>
		/// <param name="unitId"></param>
		public int GetDefaultQuality(int unitId)
		{
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			if (unitCfg == null) return 1;
			return unitCfg.Quality;
		}

		/// <summary>
		/// 获取某个英雄的最大品质。
		/// </summary>
		/// <param name="unitId"></param>
		public int GetMaxQuality(int unitId)
		{
			// Returns a fixed cap per unit. Part units get 44, and Common or Rare units get their
			// own quality. Purple units get 3. All other units get 44 for force Common and 53 for
			// any other force.
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			if (unitCfg == null) return 1;
			if (unitCfg.UnitType.IsPart())
			{
				return 44;
			}
			var quality = (Quality)unitCfg.Quality;
			var force = unitCfg.GetUnitForce();
			if (quality == Quality.Common || quality == Quality.Rare)
			{
				return (int)quality;
			}
			if (quality == Quality.Purple)
			{
				return 3;
			}
			if (force == UnitForce.Common)
			{
				return 44;
			}
			return 53;
		}

		public bool GetIsMaxQuality(int unitId, int quality)
		{
			return quality.IsQualityGreaterOrEqual(GetMaxQuality(unitId));
		}

		public bool GetExceedMaxQuality(int unitId, int quality)
		{
			return quality.IsQualityGreater(GetMaxQuality(unitId));
		}

		/// <summary>
		/// 对于英雄来说是基础值。
		/// </summary>
		/// <param name="unitId"></param>
		/// <param name="quality"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public Fix64 GetValue(int unitId, int quality, string type)
		{
			// defaultQuality is used only in the error message.
			var defaultQuality = GetDefaultQuality(unitId);
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			var qualityCfg = GetConfig(unitCfg.GetUnitForce(), quality);
			if (qualityCfg == null)
			{
				Log.Error($"[{unitId}]获取错误的品质配置: {quality} - {defaultQuality}");
				return Fix64.one;
			}
			return qualityCfg.GetValue(type);
		}

		/// <summary>
		/// First caps level, by reference, at the LvUpper of the unit's maximum quality, so the
		/// caller sees the clamped value. It then walks CollectionUtil's quality list from the
		/// default quality up to the maximum. Each quality that has a row becomes the answer, and
		/// the walk stops at the first one whose LvUpper reaches the level. If no quality has a
		/// row, the default quality is returned. Example: with rows of LvUpper 20 and 40 and level
		/// 30, the first is passed over and the second is returned.
		/// </summary>
		public int GetQualityByLv(int unitId, ref int level)
		{
			var def = GetDefaultQuality(unitId);
			var maxQuality = GetMaxQuality(unitId);
			var unitCfg = UnitConfigCategory.Instance.Get(unitId);
			var maxLevel = GetMaxLevelByQuality(unitCfg.GetUnitForce(), maxQuality);
			if (level > maxLevel)
			{
				level = maxLevel;
			}
			var res = def;
			var qualities = CollectionUtil.Instance.Qualities;
			for (int i = 0; i < qualities.Count; i++)
			{
				var quality = qualities[i];
				if (quality.IsQualitySmaller(def))
				{
					continue;
				}
				if (quality.IsQualityGreater(maxQuality))
				{
					break;
				}
				var qualityCfg = GetConfig(unitCfg.GetUnitForce(), quality);
				if (qualityCfg != null)
				{
					res = quality;
					if (level <= qualityCfg.LvUpper)
					{
						break;
					}
				}
			}
			return res;
		}

		public int GetWorldTreeCoin(UnitConfig unitCfg, int quality)
		{
			// Both overloads log and return 0 when no row matches the force and quality.
			var qualityCfg = GetConfig(unitCfg.GetUnitForce(), quality);
			if (qualityCfg == null)
			{
				Log.Error($"[{unitCfg.Id}]获取错误的品质配置: {quality}");
				return 0;
			}
			return qualityCfg.WorldTreeCoin;
		}

		public int GetWorldTreeCoin(UnitForce force, int quality)
		{
			var qualityCfg = GetConfig(force, quality);
			if (qualityCfg == null)
			{
				Log.Error($"[{force}]获取错误的品质配置: {quality}");
				return 0;
			}
			return qualityCfg.WorldTreeCoin;
		}

		/// <summary>
		/// 玩家设置的生命灵图品质不能高于该生命灵图最高的有效品质。低于有效的不影响。
		/// </summary>
		/// <param name="unitId"></param>
		/// <param name="quality"></param>
		/// <returns></returns>
		public int GetFixQuality(int unitId, int quality)
		{
			var maxQuality = GetMaxQuality(unitId);
			if (maxQuality.IsQualitySmaller(quality))
			{
				return maxQuality;
			}
			return quality;
		}

		/// <summary>
		/// 在进行调整之前获取的，最大等级要适应最大品质。
		/// </summary>
		/// <param name="unitId"></param>
		/// <param name="quality"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public int GetFixLevel(int unitId, int quality, int level)
		{
			// The cap is the LvUpper of the given quality's row, or 1 when the unit or that row is
			// missing.
			var maxLevel = GetMaxLevelByQuality(unitId, quality);
			if (maxLevel < level)
			{
				return maxLevel;
			}
			return level;
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(UnitQualityConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitQualityConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
