/*
 * Loads emblem skill rows and groups them by their Group value after loading. It draws random
 * skills in two steps: a weighted roll over CommonConfig.EmblemRates picks the group, then a
 * weighted roll over that group's rows picks the skill.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class EmblemSkillConfigCategory : ACategory<EmblemSkillConfig>
	{
		/// <summary>
		/// 品质-组信息
		/// </summary>
		private Dictionary<int, EmblemSkillGroupConfig> m_Groups;
		/// <summary>
		/// 静态实例
		/// </summary>
		public static EmblemSkillConfigCategory Instance;
		#region 覆写方法

		/// <summary>
		/// 初始化
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			this.m_Groups = new Dictionary<int, EmblemSkillGroupConfig>();
			this.dict.Foreach(key =>
			{
				var cfg = this.dict[key];
				// The first row of a Group creates its group, and later rows are appended in dict
				// order.
				if (!this.m_Groups.ContainsKey(cfg.Group))
				{
					this.m_Groups.Add(cfg.Group, EmblemSkillGroupConfig.Create(cfg));
				}
				else
				{
					this.m_Groups[cfg.Group].AddConfig(cfg);
				}
			});
		}

		public EmblemSkillGroupConfig GetConfig(int quality)
		{
			if (m_Groups.TryGetValue(quality, out EmblemSkillGroupConfig ret))
				return ret;
			return null;
		}

		public EmblemSkillConfig GetRandomSkill(int exclusion = 0)
		{
			// The value Select returns is shifted up by one before use as a group key. The group
			// must exist, because group.Configs is read with no null check.
			var type = RandomX.I.Select(CommonConfig.EmblemRates) + 1;
			var group = GetConfig(type);
			// The skill whose Id equals exclusion is given weight 0 in the draw. With the default
			// of 0, only a row whose Id is 0 is affected.
			return RandomX.I.Select(group.Configs, (cfg, weight) => cfg.Id == exclusion ? 0 : cfg.Weight);
		}

		#endregion

        public override Type ConfigType => typeof(EmblemSkillConfig);

        public override string ConfigFile => "Emblem/EmblemSkillConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

}
