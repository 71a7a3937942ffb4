using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion by level (the row's Id): how many vice leaders and members it may have, how many
	/// icons it may choose from and the experience to the next level (the last three columns' names
	/// are guessed).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionLevelConfigCategory : ACategory<LegionLevelConfig>
	{
		public static LegionLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionLevelConfig : IConfig
	{
		protected int m_ViceLeader;
		protected int m_MaxMember;
		protected int m_Icon;
		protected long m_Exp;

		public int ViceLeader { get { Initialize(); return m_ViceLeader; } protected set { m_ViceLeader = value; } }
		public int MaxMember { get { Initialize(); return m_MaxMember; } protected set { m_MaxMember = value; } }
		public int Icon { get { Initialize(); return m_Icon; } protected set { m_Icon = value; } }
		public long Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ViceLeader = QueryInt("ViceLeader");
			MaxMember = QueryInt("MaxMember");
			Icon = QueryInt("Icon");
			Exp = QueryLong("Exp");
			return base.Initialize();
		}
	}
}
