using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The fishing rod by level (the row's Id): what raising it from this level costs (CostCount of
	/// CostItem) and the attributes it gives (Attr1/AttrValue1, ...).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class FishRodLevelConfigCategory : ACategory<FishRodLevelConfig>
	{
		public static FishRodLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishRodLevelConfig : IConfig, IMultiAttrConfig
	{
		protected int m_CostItem;
		protected int m_CostCount;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;

		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public int CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }

		public IReadOnlyDictionary<string, Fix64> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			return base.Initialize();
		}
	}
}
