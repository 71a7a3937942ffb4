/*
 * Maps each equipment item id to the set-skill row that lists it, and counts how many worn pieces
 * of Gold quality or higher belong to each set. OnInitialized builds the item map from every row's
 * GetItems. The GetEquipGroupSkills overloads take equipment from a list, a DData list, a DData
 * holding allEquips, or a player's ids, and count pieces per set row id through GetConfig.
 */
using ETModel;
using System;
using System.Collections.Generic;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备组合技能
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipGroupSkillConfigCategory : ACategory<EquipGroupSkillConfig>
	{
		//---data-start---
		public Dictionary<int, EquipGroupSkillConfig> m_Configs;
		//---data-end---

		// 构造函数
		public EquipGroupSkillConfigCategory()
		{
			//---init-start---
			//---init-end---
		}

		//---func-start---
		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipGroupSkillConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// The map is created only when it is null, so a second run keeps the existing entries
			// and ContainsKey skips items already mapped.
			if (m_Configs == null)
			{
				m_Configs = new Dictionary<int, EquipGroupSkillConfig>();
			}
			// An item listed by several rows maps to the first row enumerated, and later rows are
			// ignored for that item.
			dict.Foreach((k, v) => {
				var config = v;
				var items = config.GetItems();
				foreach (var item in items)
				{
					if (!m_Configs.ContainsKey(item))
					{
						m_Configs.Add(item, config);
					}
				}
			});
		}

		public EquipGroupSkillConfig GetConfig(int item)
		{
			if (m_Configs.TryGetValue(item, out var value))
			{
				return value;
			}
			return null;
		}

		public Dictionary<int, int> GetEquipGroupSkills(List<HeroEquipEns> equips)
		{
			var result = new Dictionary<int, int>();
			BuildEquipGroupSkills(equips, result);
			return result;
		}

		/// <summary>
		/// Clears skills first so a caller can reuse one dictionary. Every Gold-or-higher equip
		/// must be listed in some row, because the result of GetConfig is used without a null
		/// check. Example: two pieces from row 7 give {7: 2}.
		/// </summary>
		public void BuildEquipGroupSkills(List<HeroEquipEns> equips, Dictionary<int, int> skills)
		{
			skills.Clear();
			if (equips == null)
			{
				return;
			}
			foreach (var equip in equips)
			{
				var itemConfig = ItemConfigCategory.Instance.Get(equip.ClassId);
				if (itemConfig.Quality.IsQualitySmaller(Quality.Gold))
				{
					continue;
				}
				var config = GetConfig(equip.ClassId);
				skills.AddValue(config.Id, 1);
			}
		}

		public Dictionary<int, int> GetEquipGroupSkills(List<DData> equips)
		{
			var result = new Dictionary<int, int>();
			BuildEquipGroupSkills(equips, result);
			return result;
		}

		/// <summary>
		/// Works like the HeroEquipEns version, but reads the item id from each DData's EquipId
		/// field.
		/// </summary>
		public void BuildEquipGroupSkills(List<DData> equips, Dictionary<int, int> skills)
		{
			skills.Clear();
			if (equips == null)
			{
				return;
			}
			foreach (var equip in equips)
			{
				var itemConfig = ItemConfigCategory.Instance.Get(equip.QueryInt("EquipId"));
				if (itemConfig.Quality.IsQualitySmaller(Quality.Gold))
				{
					continue;
				}
				var config = GetConfig(equip.QueryInt("EquipId"));
				skills.AddValue(config.Id, 1);
			}
		}

		/// <summary>
		/// Builds a fresh dictionary from the HeroEquipEns list stored under allEquips. A null
		/// argument gives an empty result.
		/// </summary>
		public Dictionary<int, int> GetEquipGroupSkills(DData equips)
		{
			var skillIds = new Dictionary<int, int>();
			if (equips == null)
			{
				return skillIds;
			}
			var allEquips = equips.QueryList<HeroEquipEns>("allEquips");
			foreach (var equip in allEquips)
			{
				var itemConfig = ItemConfigCategory.Instance.Get(equip.ClassId);
				if (itemConfig.Quality.IsQualitySmaller(Quality.Gold))
				{
					continue;
				}
				var config = GetConfig(equip.ClassId);
				skillIds.AddValue(config.Id, 1);
			}
			return skillIds;
		}

		/// <summary>
		/// Ids the player cannot resolve are dropped before counting.
		/// </summary>
		public Dictionary<int, int> GetEquipGroupSkills(Player player, List<long> equipIds)
		{
			var equips = new List<HeroEquipEns>();
			foreach (var equipId in equipIds)
			{
				var equip = player.GetHeroEquip(equipId);
				if (equip != null)
				{
					equips.Add(equip);
				}
			}
			return GetEquipGroupSkills(equips);
		}
		//---func-end---










        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipGroupSkillConfig);
        public override string ConfigFile => "Equip/EquipGroupSkillConfig";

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
