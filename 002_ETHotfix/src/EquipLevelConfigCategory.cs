/*
 * Indexes enhancement bands by equipment type and by each band's MaxLevel. It answers which band a
 * level falls in, the experience at a level, and the attribute bonus a level grants. OnInitialized
 * fills m_LevelConfigs and the global MaxLevel, and the other methods read them, so the category
 * must be initialized first.
 */
using ETModel;
using System;
using System.Collections.Generic;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备强化
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipLevelConfigCategory : ACategory<EquipLevelConfig>
	{
		//---data-start---
		public int MaxLevel = 0;
		Dictionary<EquipType, Dictionary<int, EquipLevelConfig>> m_LevelConfigs;
		//---data-end---

		// 构造函数
		public EquipLevelConfigCategory()
		{
			//---init-start---
			//---init-end---
		}

		//---func-start---
		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipLevelConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_LevelConfigs = new Dictionary<EquipType, Dictionary<int, EquipLevelConfig>>
			{
				{EquipType.Weapon, new Dictionary<int, EquipLevelConfig>()},
				{EquipType.Helmet, new Dictionary<int, EquipLevelConfig>()},
				{EquipType.Armor, new Dictionary<int, EquipLevelConfig>()},
				{EquipType.Jewelry, new Dictionary<int, EquipLevelConfig>()},
			};
			dict.Foreach((key, value) => {
				EquipLevelConfig config = value;
				MaxLevel = UnityEngine.Mathf.Max(MaxLevel, config.MaxLevel);
				// A second band with the same MaxLevel for a type is logged and dropped, and the
				// first one stays.
				if (!m_LevelConfigs[config.EquipType].ContainsKey(config.MaxLevel))
				{
					m_LevelConfigs[config.EquipType].Add(config.MaxLevel, config);
				}
				else
				{
					Log.Error($"配置了重复的装备强化配置：{config.Id}");
				}
			});
		}

		/// <summary>
		/// Levels at or above the global MaxLevel go straight to the band keyed by that value, so
		/// every type needs a band ending there or the indexer throws. Otherwise it returns the
		/// first band, in enumeration order, whose MaxLevel is at least level, or null if there is
		/// none.
		/// </summary>
		public EquipLevelConfig GetLevelConfig(EquipType equipType, int level)
		{
			if (level >= MaxLevel)
			{
				return m_LevelConfigs[equipType][MaxLevel];
			}
			foreach (var kv in m_LevelConfigs[equipType])
			{
				if (level <= kv.Key)
				{
					return kv.Value;
				}
			}
			return null;
		}

		public int GetLevelExp(EquipType equipType, int level)
		{
			var config = GetLevelConfig(equipType, level);
			if (config == null)
			{
				return 0;
			}
			// Example: BExp 100, Exp 20, MinLevel 11 and level 15 give 100 + 20 * 4 = 180.
			return config.BExp + config.Exp * (level - config.MinLevel);
		}

		public Dictionary<string, Fix64> GetEquipLevelAttr(EquipType equipType, int level)
		{
			var result = new Dictionary<string, Fix64>();
			AppendEquipLevelAttr(equipType, level, result);
			return result;
		}

		public void AppendEquipLevelAttr(EquipType equipType, int level, Dictionary<string, Fix64> attrs)
		{
			// Stops at the first band, in enumeration order, whose MinLevel is above level. Each
			// earlier band adds (level - MinLevel) times its values, so at level 15 bands with
			// MinLevel 1 and 11 add 14 and 4 times their values.
			foreach (var kv in m_LevelConfigs[equipType])
			{
				if (level < kv.Value.MinLevel)
				{
					return;
				}
				var levelDiff = level - kv.Value.MinLevel;
				attrs.AddValue(kv.Value.Attr1, levelDiff * kv.Value.AttrValue1);
				attrs.AddValue(kv.Value.Attr2, levelDiff * kv.Value.AttrValue2);
			}
		}

		public int GetEquipExp(Player player, EquipType equipType, int level, Quality quality, int exp = 0)
		{
			int currentExp = exp;
			var config = GetLevelConfig(equipType, level);
			for (int i = 1; i <= level; ++i)
			{
				currentExp += config.GetLevelExp(i);
			}
			return 0;
		}
		//---func-end---










        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipLevelConfig);
        public override string ConfigFile => "Equip/EquipLevelConfig";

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
