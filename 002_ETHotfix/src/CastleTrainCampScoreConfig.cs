using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The training camp's score boxes: per wheel (Type 1 low, 2 high) and Storey, tiers No with the Score that opens
	/// each and its reward (BonusId1/BonusNum1); the highest tier of a storey is its final one. Columns guessed from
	/// TrainServiceProxy's callers, no file shows them.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleTrainCampScoreConfigCategory : ACategory<CastleTrainCampScoreConfig>
	{
		public static CastleTrainCampScoreConfigCategory Instance;

		/// <summary>
		/// The tiers of a storey of the low (low true) or high boxes, by Score.
		/// </summary>
		public List<CastleTrainCampScoreConfig> GetConfigs(int storey, bool low)
		{
			int type = low ? 1 : 2;
			List<CastleTrainCampScoreConfig> list = new List<CastleTrainCampScoreConfig>();
			foreach (CastleTrainCampScoreConfig config in dict.Values)
			{
				if (config.Type == type && config.Storey == storey)
				{
					list.Add(config);
				}
			}
			list.Sort((a, b) => a.Score != b.Score ? a.Score.CompareTo(b.Score) : a.No.CompareTo(b.No));
			return list;
		}

		public int GetMaxStorey(bool low)
		{
			int type = low ? 1 : 2;
			int max = 0;
			foreach (CastleTrainCampScoreConfig config in dict.Values)
			{
				if (config.Type == type && config.Storey > max)
				{
					max = config.Storey;
				}
			}
			return max;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// The final tier of a storey is its highest No.
			Dictionary<(int, int), CastleTrainCampScoreConfig> last = new Dictionary<(int, int), CastleTrainCampScoreConfig>();
			foreach (CastleTrainCampScoreConfig config in dict.Values)
			{
				var key = (config.Type, config.Storey);
				if (!last.TryGetValue(key, out var top) || config.No > top.No)
				{
					last[key] = config;
				}
			}
			foreach (CastleTrainCampScoreConfig config in last.Values)
			{
				config.IsFinal = true;
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleTrainCampScoreConfig : IConfig
	{
		protected int m_Type;
		protected int m_Storey;
		protected int m_No;
		protected int m_Score;

		// 1 幸运转盘, 2 超级转盘的宝箱（列名与取值为推测）
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		// 层（列名为推测）
		public int Storey { get { Initialize(); return m_Storey; } protected set { m_Storey = value; } }
		// 档位, 宝箱标记按它记（列名为推测）
		public int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		// 开箱所需积分（列名为推测）
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		// 本层最后一档, 由表算出
		public bool IsFinal { get; internal set; }

		public CastleTrainCampScoreConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Storey = QueryInt("Storey");
			No = QueryInt("No");
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
