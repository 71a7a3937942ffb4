using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The fishing rod by star (the row's Id): what reaching it costs and the percent it adds to the
	/// rod and fishing attributes (AttrValue) and to the fish atlas ones (FishAtlasAttrRate, a fraction).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class FishRodStarConfigCategory : ACategory<FishRodStarConfig>
	{
		public static FishRodStarConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishRodStarConfig : IConfig
	{
		protected int m_Star;
		protected int m_CostItem;
		protected int m_CostCount;
		protected Fix64 m_AttrValue;
		protected Fix64 m_FishAtlasAttrRate;

		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public int CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }
		// 百分比
		public Fix64 AttrValue { get { Initialize(); return m_AttrValue; } protected set { m_AttrValue = value; } }
		// 小数：0.1即+10%
		public Fix64 FishAtlasAttrRate { get { Initialize(); return m_FishAtlasAttrRate; } protected set { m_FishAtlasAttrRate = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Star = QueryInt("Star");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			AttrValue = QueryFix64("AttrValue");
			FishAtlasAttrRate = QueryFix64("FishAtlasAttrRate");
			return base.Initialize();
		}
	}
}
