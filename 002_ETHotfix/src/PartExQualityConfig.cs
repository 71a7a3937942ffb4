/*
 * Holds one row of the refining quality table, and the row Id is the quality itself. Field values
 * are read lazily: each property getter calls Initialize, which fills the fields from the row
 * data. After the table loads, the category calls InitializeRefineCountWeights to cache the weight
 * sum. SelectRefineCount uses that sum to draw how many refine lines a part gets.
 */
using ETModel;

//------------------------------------------------------------------------------
// 此代码由工具生成。
// 不要在原文件手动修改（除了partial类），因为代码会被自动覆盖而丢失。
//------------------------------------------------------------------------------
namespace ETHotfix
{
	/// <summary>
	/// 零件洗练品质配置。
	/// </summary>
	public class PartExQualityConfig: IConfig
	{
		/// <summary>
		/// 该品质0-4条洗练属性的权重。
		/// </summary>
		protected int[] m_RefineCountWeights;

		/// <summary>
		/// 本服守护石精华分解返还数量。
		/// </summary>
		protected int m_DismantleEssence;

		/// <summary>
		/// 该品质各洗练条数权重的总和，由配置加载确定性计算。
		/// </summary>
		public int TotalRefineCountWeight { get; private set; }

		public PartExQuality Quality => (PartExQuality)Id;

		public int[] RefineCountWeights
		{
			get
			{
				Initialize();
				return m_RefineCountWeights;
			}
			protected set
			{
				m_RefineCountWeights = value;
			}
		}

		public int DismantleEssence
		{
			get
			{
				Initialize();
				return m_DismantleEssence;
			}
			protected set
			{
				m_DismantleEssence = value;
			}
		}

		public PartExQualityConfig()
		{
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Returns false without reading the row again when m_Initialized is already set.
			if (m_Initialized)
			{
				return false;
			}

			RefineCountWeights = QueryIntArrayS("RefineCountWeights");
			DismantleEssence = QueryInt("DismantleEssence");
			return base.Initialize();
		}

		internal void InitializeRefineCountWeights()
		{
			// Negative weights are left out of the sum. A null array leaves the total at 0, which
			// makes SelectRefineCount return -1.
			TotalRefineCountWeight = 0;
			if (RefineCountWeights == null)
			{
				return;
			}

			foreach (int weight in RefineCountWeights)
			{
				if (weight > 0)
				{
					TotalRefineCountWeight += weight;
				}
			}
		}

		/// <summary>
		/// 按权重抽取本次洗练条数。
		/// </summary>
		public int SelectRefineCount()
		{
			// -1 is the no-result marker, returned unless there are exactly RefineCountWeightCount
			// weights and a positive cached total.
			if (RefineCountWeights == null
			    || RefineCountWeights.Length != PartExQualityConfigCategory.RefineCountWeightCount
			    || TotalRefineCountWeight <= 0)
			{
				return -1;
			}

			return RandomX.I.Select(RefineCountWeights, TotalRefineCountWeight);
		}
	}
}
