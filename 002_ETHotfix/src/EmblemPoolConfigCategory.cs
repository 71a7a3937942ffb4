/*
 * Loads emblem pool rows and, after loading, groups them into lists by their Group value.
 * GetConfig finds a group from a quality and a type, and EmblemPoolGroupConfig then picks one row
 * from it by weight.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class EmblemPoolConfigCategory : ACategory<EmblemPoolConfig>
	{
		/// <summary>
		/// 品质-组信息
		/// </summary>
		private Dictionary<int, EmblemPoolGroupConfig> m_Groups;
		/// <summary>
		/// 静态实例
		/// </summary>
		public static EmblemPoolConfigCategory Instance;

		#region 覆写方法

		/// <summary>
		/// 初始化
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, EmblemPoolGroupConfig>();
			dict.Foreach(key =>
			{
				var cfg = dict[key];
				// The first row of a Group creates its list, and later rows are appended in dict
				// order.
				if (!m_Groups.ContainsKey(cfg.Group))
				{
					m_Groups.Add(cfg.Group, EmblemPoolGroupConfig.Create(cfg));
				}
				else
				{
					m_Groups[cfg.Group].AddConfig(cfg);
				}
			});
		}

		public EmblemPoolGroupConfig GetConfig(int quality, int type = 0)
		{
			// The key is type * 10 + quality: quality 3 with type 2 gives 23, and type 0 gives the
			// quality itself. The Group column must use the same encoding.
			quality = type * 10 + quality;
			if (m_Groups.TryGetValue(quality, out EmblemPoolGroupConfig ret))
				return ret;
			return null;
		}

		#endregion

        public override Type ConfigType => typeof(EmblemPoolConfig);

        public override string ConfigFile => "Emblem/EmblemPoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

}
