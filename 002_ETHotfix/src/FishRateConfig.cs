using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The catch odds of each fishing rod level (the row's Id): the chance of a junk catch and the
	/// weights of the fish qualities.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class FishRateConfigCategory : ACategory<FishRateConfig>
	{
		public static FishRateConfigCategory Instance;

		/// <summary>
		/// Whether a cast with the rod level catches junk (false for an unknown level).
		/// </summary>
		public bool RollJunk(int rodLevel)
		{
			var config = Get(rodLevel);
			return config != null && RandomX.I.Next(10000) < config.Junk;
		}

		/// <summary>
		/// A fish quality drawn by the rod level's weights (0 for an unknown level or no weights).
		/// </summary>
		public int GetRandomQuality(int rodLevel)
		{
			var config = Get(rodLevel);
			if (config == null)
				return 0;
			int index = RandomX.I.Select(config.Weights);
			return index >= 0 && index < config.Qualities.Length ? config.Qualities[index] : 0;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishRateConfig : IConfig
	{
		protected int m_Junk;
		protected int[] m_Qualities;
		protected int[] m_Weights;

		// 垃圾鱼概率（万分比）；各品质与其权重（列名与单位为推测）
		public int Junk { get { Initialize(); return m_Junk; } protected set { m_Junk = value; } }
		public int[] Qualities { get { Initialize(); return m_Qualities; } protected set { m_Qualities = value; } }
		public int[] Weights { get { Initialize(); return m_Weights; } protected set { m_Weights = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Junk = QueryInt("Junk");
			Qualities = QueryIntArrayS("Qualities");
			Weights = QueryIntArrayS("Weights");
			return base.Initialize();
		}
	}
}
