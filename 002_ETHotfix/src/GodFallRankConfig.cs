using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 神之陨落 ranks, in Id order by rising score: the score a rank needs, its major tier, how many
	/// teams its fights take, and the rewards for reaching it.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodFallRankConfigCategory : ACategory<GodFallRankConfig>
	{
		public static GodFallRankConfigCategory Instance;

		protected List<GodFallRankConfig> m_Ranks;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			m_Ranks = new List<GodFallRankConfig>();
			foreach (int id in keys)
			{
				m_Ranks.Add(dict[id]);
			}
		}

		/// <summary>
		/// The highest rank the score reaches (the last in Id order whose Score it passes), or null
		/// below the first.
		/// </summary>
		public GodFallRankConfig GetConfig(long score)
		{
			Initialize();
			GodFallRankConfig result = null;
			foreach (GodFallRankConfig config in m_Ranks)
			{
				if (config.Score > score)
					break;
				result = config;
			}
			return result;
		}

		/// <summary>
		/// Whether the fights of a major tier take one team (its ranks' Team is 1) rather than three.
		/// </summary>
		public bool IsMajorOneTeam(int major)
		{
			Initialize();
			foreach (GodFallRankConfig config in m_Ranks)
			{
				if (config.RankMajor == major)
					return config.Team == 1;
			}
			return false;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodFallRankConfig : IConfig
	{
		protected int m_RankMajor;
		protected int m_RankMinor;
		protected long m_Score;
		protected int m_Team;
		protected int[] m_ReachIds;
		protected int[] m_ReachNums;

		// 列名 RankMajor、RankMinor、Score、Team 为推测：大段位、小段位、所需积分、出战队伍数
		public int RankMajor { get { Initialize(); return m_RankMajor; } protected set { m_RankMajor = value; } }
		public int RankMinor { get { Initialize(); return m_RankMinor; } protected set { m_RankMinor = value; } }
		public long Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		public int Team { get { Initialize(); return m_Team; } protected set { m_Team = value; } }
		// 达到该段位的奖励：道具与数量按下标成对
		public int[] ReachIds { get { Initialize(); return m_ReachIds; } protected set { m_ReachIds = value; } }
		public int[] ReachNums { get { Initialize(); return m_ReachNums; } protected set { m_ReachNums = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			RankMajor = QueryInt("RankMajor");
			RankMinor = QueryInt("RankMinor");
			Score = QueryLong("Score");
			Team = QueryInt("Team");
			ReachIds = QueryIntArrayS("ReachIds");
			ReachNums = QueryIntArrayS("ReachNums");
			return base.Initialize();
		}
	}
}
