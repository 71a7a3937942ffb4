/*
 * Indexes the awakening rows after load. OnInitialized finds the lowest NeedStar over all rows
 * and, for each NeedStar value, the highest Level that needs it. EndInit then publishes the
 * category through the static Instance.
 */
using ETModel;
using System;
using System.Collections.Generic;
using numType = System.Int64;
// ReSharper disable All

namespace ETHotfix
{
	/// <summary>
	/// 装备突破
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public partial class EquipAwakeConfigCategory : ACategory<EquipAwakeConfig>
	{
		/// <summary>
		/// Stays int.MaxValue when the table has no rows, because only OnInitialized lowers it.
		/// </summary>
		public int MinStar = int.MaxValue;
		public int MaxAwake => Count;

		/// <summary>
		/// Example: rows (Level 3, NeedStar 2) and (Level 5, NeedStar 2) leave m_AwakeLimit[2] = 5.
		/// </summary>
		public Dictionary<int, int> m_AwakeLimit;

		// 构造函数
		public EquipAwakeConfigCategory()
		{
		}

		/// <summary>
		/// 全局静态获取配置类,用来直接访问类的静态实例
		/// </summary>
		public static EquipAwakeConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_AwakeLimit = new Dictionary<int, int>();
			dict.Foreach((k, v) => {
				EquipAwakeConfig config = v;
				if (config.NeedStar < MinStar)
				{
					MinStar = config.NeedStar;
				}
				if (m_AwakeLimit.ContainsKey(config.NeedStar))
				{
					if (config.Level > m_AwakeLimit[config.NeedStar])
					{
						m_AwakeLimit[config.NeedStar] = config.Level;
					}
				}
				else
				{
					m_AwakeLimit.Add(config.NeedStar, config.Level);
				}
			});
		}

        ///通过ConfigLoader加载配置文件的方式,直接构造出类对象,并保存到Instance
        public override Type ConfigType => typeof(EquipAwakeConfig);
        public override string ConfigFile => "Equip/EquipAwakeConfig";

        /// <summary>
        /// 初始化完成时调用
        /// </summary>
        public override void EndInit()
		{
			base.EndInit();
			// Instance stays null until the base end-of-init step has run.
			Instance = this;
		}
	}
}
