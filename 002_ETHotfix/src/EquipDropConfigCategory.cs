/*
 * Groups the drop rows by Chapter once the table loads. For a given chapter it either returns that
 * chapter's rows, or picks one row by passing the rows' Rate values to RandomX.I.Select and
 * returns that row's Quality.
 */
using ETModel;
using System;
using System.Collections.Generic;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备掉落
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipDropConfigCategory : ACategory<EquipDropConfig>
	{
		//---data-start---
		//---data-end---

		// 构造函数
		public EquipDropConfigCategory()
		{
			//---init-start---
			//---init-end---
		}

		/// <summary>
		/// Maps each chapter to its rows in the table's enumeration order. OnInitialized fills it,
		/// so both lookups need the category to be initialized first.
		/// </summary>
		private Dictionary<int, List<EquipDropConfig>> m_DropConfigs;

		//---func-start---
		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipDropConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_DropConfigs = new Dictionary<int, List<EquipDropConfig>>();
			dict.Foreach((key, value) => {
				EquipDropConfig config = value;
				if (!m_DropConfigs.ContainsKey(config.Chapter))
				{
					m_DropConfigs.Add(config.Chapter, new List<EquipDropConfig>());
				}
				m_DropConfigs[config.Chapter].Add(config);
			});
		}

		public Quality GetDropQualityConfig(int chapter)
		{
			List<EquipDropConfig> configs = null;
			if (m_DropConfigs.ContainsKey(chapter))
			{
				configs = m_DropConfigs[chapter];
			}
			if (configs == null)
			{
				throw new Exception($"不存在关卡{chapter}掉落装备配置表");
			}
			// rates is built in the same order as configs, so the index Select returns points back
			// at the matching row.
			var rates = new List<int>();
			foreach (var item in configs)
			{
				rates.Add(item.Rate);
			}
			int index = RandomX.I.Select(rates);
			return (Quality)configs[index].Quality;
		}

		/// <summary>
		/// Returns null for an unknown chapter. Otherwise it returns the cached list itself, so any
		/// change a caller makes to that list alters later lookups.
		/// </summary>
		public List<EquipDropConfig> GetDropConfigs(int chapter)
		{
			List<EquipDropConfig> config = null;
			if (m_DropConfigs.ContainsKey(chapter))
			{
				config = m_DropConfigs[chapter];
			}
			return config;
		}
		//---func-end---










        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipDropConfig);
        public override string ConfigFile => "Equip/EquipDropConfig";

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
