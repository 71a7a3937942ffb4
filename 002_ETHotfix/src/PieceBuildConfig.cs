using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The parts a piece build (item 1143) can give, in Id order: the part's unit and quality,
	/// the essence (item 1056) given with it, and its weight among them (column Weight guessed).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class PieceBuildConfigCategory : ACategory<PieceBuildConfig>
	{
		public static PieceBuildConfigCategory Instance;

		protected List<PieceBuildConfig> m_Configs = new List<PieceBuildConfig>();
		protected List<int> m_Weights = new List<int>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Configs = new List<PieceBuildConfig>();
			m_Weights = new List<int>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				m_Configs.Add(dict[id]);
				m_Weights.Add(dict[id].Weight);
			}
		}

		/// <summary>
		/// The rows in Id order.
		/// </summary>
		public List<PieceBuildConfig> GetConfigs()
		{
			Initialize();
			return m_Configs;
		}

		/// <summary>
		/// The rows' weights, in the order of GetConfigs.
		/// </summary>
		public List<int> GetWeight()
		{
			Initialize();
			return m_Weights;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class PieceBuildConfig : IConfig
	{
		protected int m_UnitId;
		protected int m_Quality;
		protected int m_Essence;
		protected int m_Weight;

		public int UnitId { get { Initialize(); return m_UnitId; } protected set { m_UnitId = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Essence { get { Initialize(); return m_Essence; } protected set { m_Essence = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnitId = QueryInt("UnitId");
			Quality = QueryInt("Quality");
			Essence = QueryInt("Essence");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
