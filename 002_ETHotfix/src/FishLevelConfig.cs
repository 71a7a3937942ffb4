using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class FishLevelConfigCategory : ACategory<FishLevelConfig>
	{
		public static FishLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The row of a fishing level (its Id), or null.
		/// </summary>
		public FishLevelConfig GetConfig(int level)
		{
			return Get(level);
		}
	}

	/// <summary>
	/// One fishing level: the experience it takes, the rod level, the bait it holds and sells,
	/// and the attributes it gives (Attr1/AttrValue1, ...).
	/// </summary>
	public class FishLevelConfig : IConfig, IMultiAttrConfig
	{
		protected int m_Exp;
		protected int m_RodLevel;
		protected int m_BaitCount;
		protected int m_DailyBuy;
		protected int m_CostDiamond;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;

		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		public int RodLevel { get { Initialize(); return m_RodLevel; } protected set { m_RodLevel = value; } }
		// 鱼饵上限、每日可买次数与价格
		public int BaitCount { get { Initialize(); return m_BaitCount; } protected set { m_BaitCount = value; } }
		public int DailyBuy { get { Initialize(); return m_DailyBuy; } protected set { m_DailyBuy = value; } }
		public int CostDiamond { get { Initialize(); return m_CostDiamond; } protected set { m_CostDiamond = value; } }

		public IReadOnlyDictionary<string, Fix64> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Exp = QueryInt("Exp");
			RodLevel = QueryInt("RodLevel");
			BaitCount = QueryInt("BaitCount");
			DailyBuy = QueryInt("DailyBuy");
			CostDiamond = QueryInt("CostDiamond");
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			return base.Initialize();
		}
	}
}
