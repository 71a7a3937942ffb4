using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The camp score targets of the anniversary game themes: per theme, its targets (No) with the
	/// camp score each needs and its rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class AnniversaryGameTargetConfigCategory : ACategory<AnniversaryGameTargetConfig>
	{
		public static AnniversaryGameTargetConfigCategory Instance;

		protected Dictionary<int, List<AnniversaryGameTargetConfig>> m_Themes;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Themes = new Dictionary<int, List<AnniversaryGameTargetConfig>>();
			foreach (AnniversaryGameTargetConfig config in dict.Values)
			{
				if (!m_Themes.TryGetValue(config.ThemeId, out var list))
				{
					list = new List<AnniversaryGameTargetConfig>();
					m_Themes.Add(config.ThemeId, list);
				}
				list.Add(config);
			}
			foreach (var list in m_Themes.Values)
			{
				list.Sort((a, b) => a.No.CompareTo(b.No));
			}
		}

		/// <summary>
		/// The targets of a theme in No order, or null for a theme without targets.
		/// </summary>
		public List<AnniversaryGameTargetConfig> GetConfigs(int themeId)
		{
			Initialize();
			return m_Themes.TryGetValue(themeId, out var list) ? list : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class AnniversaryGameTargetConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_No;
		protected long m_Score;

		// 列名 ThemeId 为推测：所属主题
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		public int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		// 阵营积分达到该值可领
		public long Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public List<BonusInfo> BonusInfos => GetBonusInfos();

		public AnniversaryGameTargetConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			No = QueryInt("No");
			Score = QueryLong("Score");
			return base.Initialize();
		}
	}
}
