using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The training camp's two prize wheels: Type 1 the low (luck) wheel, 2 the high (super) wheel; each row a prize
	/// (its BonusId1/BonusNum1) drawn by Weight. Columns guessed from TrainServiceProxy's callers, no file shows them.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleTrainCampDrawConfigCategory : ACategory<CastleTrainCampDrawConfig>
	{
		public static CastleTrainCampDrawConfigCategory Instance;

		protected List<CastleTrainCampDrawConfig> m_LowConfigs = new List<CastleTrainCampDrawConfig>();
		protected List<CastleTrainCampDrawConfig> m_HightConfigs = new List<CastleTrainCampDrawConfig>();

		public int LowTotalWight { get; protected set; }
		public int HightTotalWight { get; protected set; }

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_LowConfigs = new List<CastleTrainCampDrawConfig>();
			m_HightConfigs = new List<CastleTrainCampDrawConfig>();
			LowTotalWight = 0;
			HightTotalWight = 0;
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				CastleTrainCampDrawConfig config = dict[id];
				if (config.Type == 1)
				{
					m_LowConfigs.Add(config);
					LowTotalWight += config.Weight;
				}
				else
				{
					m_HightConfigs.Add(config);
					HightTotalWight += config.Weight;
				}
			}
		}

		/// <summary>
		/// The prizes of the low wheel (low true) or of the high wheel, by Id.
		/// </summary>
		public List<CastleTrainCampDrawConfig> GetConfig(bool low)
		{
			Initialize();
			return low ? m_LowConfigs : m_HightConfigs;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleTrainCampDrawConfig : IConfig
	{
		protected int m_Type;
		protected int m_Weight;
		protected bool m_IsGrandPrize;
		protected bool m_IsBroadcast;
		protected int m_Guard;

		// 1 幸运转盘, 2 超级转盘（列名与取值为推测）
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		// 抽中权重（列名为推测）
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }
		// 是否大奖（列名为推测）
		public bool IsGrandPrize { get { Initialize(); return m_IsGrandPrize; } protected set { m_IsGrandPrize = value; } }
		// 是否发喇叭（列名为推测）
		public bool IsBroadcast { get { Initialize(); return m_IsBroadcast; } protected set { m_IsBroadcast = value; } }
		// 大奖保底: 距上次大奖抽到这么多次必出, 0 为无（列名为推测）
		public int Guard { get { Initialize(); return m_Guard; } protected set { m_Guard = value; } }

		public CastleTrainCampDrawConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Weight = QueryInt("Weight");
			IsGrandPrize = QueryBoolean("IsGrandPrize");
			IsBroadcast = QueryBoolean("IsBroadcast");
			Guard = QueryInt("Guard");
			return base.Initialize();
		}
	}
}
