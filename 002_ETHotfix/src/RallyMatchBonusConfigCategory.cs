using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rally match final rank rewards, bands per theme (Group).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RallyMatchBonusConfigCategory : RankGroupBonusConfigCategory
	{
		public static RallyMatchBonusConfigCategory Instance;
		public override Type ConfigType => typeof(RallyMatchBonusConfig);

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One rally match rank band: the theme (Group), ranks Min to Max and its rewards.
	/// </summary>
	public class RallyMatchBonusConfig : RankBonusConfig
	{
		protected int m_Group;
		protected int m_Min;
		protected int m_Max;

		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public override int Min { get { Initialize(); return m_Min; } protected set { m_Min = value; } }
		public override int Max { get { Initialize(); return m_Max; } protected set { m_Max = value; } }

		public RallyMatchBonusConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Min = QueryInt("Min");
			Max = QueryInt("Max");
			return base.Initialize();
		}
	}
}
