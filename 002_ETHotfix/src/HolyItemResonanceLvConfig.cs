using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The holy item resonance core by level (the row's Id; MaxId is the top level): the slots it
	/// opens, the two costs of reaching it and the attributes it gives (Attr1/AttrValue1, ...).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HolyItemResonanceLvConfigCategory : ACategory<HolyItemResonanceLvConfig>
	{
		public static HolyItemResonanceLvConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HolyItemResonanceLvConfig : IConfig, IMultiAttrConfig
	{
		protected int m_Slot;
		protected int m_CostItem1;
		protected int m_CostNum1;
		protected int m_CostItem2;
		protected int m_CostNum2;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;

		// 额外开放的共鸣圣物槽位
		public int Slot { get { Initialize(); return m_Slot; } protected set { m_Slot = value; } }
		public int CostItem1 { get { Initialize(); return m_CostItem1; } protected set { m_CostItem1 = value; } }
		public int CostNum1 { get { Initialize(); return m_CostNum1; } protected set { m_CostNum1 = value; } }
		public int CostItem2 { get { Initialize(); return m_CostItem2; } protected set { m_CostItem2 = value; } }
		public int CostNum2 { get { Initialize(); return m_CostNum2; } protected set { m_CostNum2 = value; } }

		public IReadOnlyDictionary<string, Fix64> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Slot = QueryInt("Slot");
			CostItem1 = QueryInt("CostItem1");
			CostNum1 = QueryInt("CostNum1");
			CostItem2 = QueryInt("CostItem2");
			CostNum2 = QueryInt("CostNum2");
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			return base.Initialize();
		}
	}
}
