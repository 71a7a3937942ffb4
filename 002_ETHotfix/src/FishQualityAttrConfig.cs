using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Fish attributes by level: a group's rows, in table order, are its levels 1, 2, ... The group
	/// is a fish's quality, or the fish's own id above orange.
	/// </summary>
	[Config(-1073741568)]
	public class FishQualityAttrConfigCategory : IntGroupConfigCategory
	{
		public static FishQualityAttrConfigCategory Instance;

		public override Type ConfigType => typeof (FishQualityAttrConfig);

		public override string ConfigFile => "Fish/FishQualityAttrConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishQualityAttrConfig : IntGroupMultiAttrConfigBase
	{
		protected int m_Group;
		protected int m_Exp;

		public override int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }

		// 升到此级所需的鱼经验
		public int Exp { get { Initialize(); return m_Exp; } protected set => m_Exp = value; }

		public void AppendAttrs(Dictionary<string, Fix64> attrs)
		{
			MultiAttrConfigHelper.AppendAttrs(this, attrs);
		}

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Group = QueryInt("Group");
			Exp = QueryInt("Exp");
			return base.Initialize();
		}
	}
}
