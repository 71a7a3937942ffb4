using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The collection stele node types (the row's Id): whether a node starts a map (Begin, needing
	/// no active neighbour), what activating it costs and the attributes it gives (Attr1/AttrValue1, ...).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionSteleNodeConfigCategory : ACategory<CollectionSteleNodeConfig>
	{
		public static CollectionSteleNodeConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CollectionSteleNodeConfig : IConfig, IMultiAttrConfig
	{
		protected bool m_Begin;
		protected int m_CostItem;
		protected int m_CostNum;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;

		public bool Begin { get { Initialize(); return m_Begin; } protected set { m_Begin = value; } }
		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public int CostNum { get { Initialize(); return m_CostNum; } protected set { m_CostNum = value; } }

		public IReadOnlyDictionary<string, Fix64> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Begin = QueryBoolean("Begin");
			CostItem = QueryInt("CostItem");
			CostNum = QueryInt("CostNum");
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			return base.Initialize();
		}
	}
}
