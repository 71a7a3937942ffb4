using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// How collectibles of one quality (the row's Id) grow: their top star, the chips that compose
	/// one, the collect value an activation and each star add. The chips for star n+1 are in the
	/// column Condition_n+1, read by CollageHelper.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionGrowConfigCategory : ACategory<CollectionGrowConfig>
	{
		public static CollectionGrowConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CollectionGrowConfig : IConfig
	{
		protected int m_MaxStar;
		protected int m_ComposeChip;
		protected int m_AddCollect;
		protected int m_StarCollect;

		public int MaxStar { get { Initialize(); return m_MaxStar; } protected set { m_MaxStar = value; } }
		public int ComposeChip { get { Initialize(); return m_ComposeChip; } protected set { m_ComposeChip = value; } }
		public int AddCollect { get { Initialize(); return m_AddCollect; } protected set { m_AddCollect = value; } }
		public int StarCollect { get { Initialize(); return m_StarCollect; } protected set { m_StarCollect = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			MaxStar = QueryInt("MaxStar");
			ComposeChip = QueryInt("ComposeChip");
			AddCollect = QueryInt("AddCollect");
			StarCollect = QueryInt("StarCollect");
			return base.Initialize();
		}
	}
}
