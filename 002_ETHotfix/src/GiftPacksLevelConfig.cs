using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The gift pack levels of the players by gift score (in Id order by rising Score): how many
	/// gift packs a level may hold at once.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GiftPacksLevelConfigCategory : ACategory<GiftPacksLevelConfig>
	{
		public static GiftPacksLevelConfigCategory Instance;

		protected List<GiftPacksLevelConfig> m_Levels;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			m_Levels = new List<GiftPacksLevelConfig>();
			foreach (int id in keys)
			{
				m_Levels.Add(dict[id]);
			}
		}

		/// <summary>
		/// The level of a gift score: the last in Id order whose Score it reaches, the first below
		/// them all (null for an empty table).
		/// </summary>
		public GiftPacksLevelConfig GetConfig(long score)
		{
			Initialize();
			GiftPacksLevelConfig result = m_Levels.Count > 0 ? m_Levels[0] : null;
			foreach (GiftPacksLevelConfig config in m_Levels)
			{
				if (config.Score > score)
					break;
				result = config;
			}
			return result;
		}

		/// <summary>
		/// The score a player who stopped charging falls back to: the first level's (guessed).
		/// </summary>
		public int GetResetScore()
		{
			Initialize();
			return m_Levels.Count > 0 ? (int)m_Levels[0].Score : 0;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GiftPacksLevelConfig : IConfig
	{
		protected long m_Score;
		protected int m_Limit;

		// 所需礼包积分；可同时持有的礼包数（列名为推测）
		public long Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		public int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Score = QueryLong("Score");
			Limit = QueryInt("Limit");
			return base.Initialize();
		}
	}
}
