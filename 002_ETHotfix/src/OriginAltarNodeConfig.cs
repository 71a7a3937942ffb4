using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The tile types of the origin altar maps, by type (Id); Begin marks the start tile; the attributes
	/// a tile gives (Attr1/AttrValue1, ...), as the collection stele's nodes.
	/// </summary>
	[Config(-1073741568)]
	public class OriginAltarNodeConfigCategory : ACategory<OriginAltarNodeConfig>
	{
		public static OriginAltarNodeConfigCategory Instance;

		public override string ConfigFile => "OriginAltar/OriginAltarNodeConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class OriginAltarNodeConfig : IConfig, IMultiAttrConfig
	{
		protected bool m_Begin;
		protected int m_CostNum;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;

		public bool Begin { get { Initialize(); return m_Begin; } protected set => m_Begin = value; }
		// 激活所需的绘卷积分（QueueItemType.PictureScore）
		public int CostNum { get { Initialize(); return m_CostNum; } protected set => m_CostNum = value; }

		public IReadOnlyDictionary<string, Fix64> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Begin = QueryBoolean("Begin");
			CostNum = QueryInt("CostNum");
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			return base.Initialize();
		}
	}
}
