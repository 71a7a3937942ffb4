using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The fish of each farm: Group is the farm, Fish a fish of the fish table, with its quality.
	/// </summary>
	[Config(-1073741568)]
	public class FishFarmConfigCategory : IntGroupConfigCategory
	{
		public static FishFarmConfigCategory Instance;

		public override Type ConfigType => typeof (FishFarmConfig);

		public override string ConfigFile => "Fish/FishFarmConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishFarmConfig : IntGroupConfig
	{
		protected int m_Group;
		protected int m_Fish;
		protected int m_Quality;

		public override int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }
		public int Fish { get { Initialize(); return m_Fish; } protected set => m_Fish = value; }

		public int GetQuality()
		{
			Initialize();
			return m_Quality;
		}

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Group = QueryInt("Group");
			Fish = QueryInt("Fish");
			m_Quality = QueryInt("Quality");
			return base.Initialize();
		}
	}
}
