using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One emblem skill: the unit skill it grants, up to MaxLevel; EmblemSkillConfigCategory
	/// groups them by Group and draws by Weight.
	/// </summary>
	public class EmblemSkillConfig : IConfig
	{
		protected int m_Group;
		protected int m_Weight;
		protected int m_Skill;
		protected int m_MaxLevel;

		public int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }
		public int Weight { get { Initialize(); return m_Weight; } protected set => m_Weight = value; }
		public int Skill { get { Initialize(); return m_Skill; } protected set => m_Skill = value; }
		public int MaxLevel { get { Initialize(); return m_MaxLevel; } protected set => m_MaxLevel = value; }

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Group = QueryInt("Group");
			Weight = QueryInt("Weight");
			Skill = QueryInt("Skill");
			MaxLevel = QueryInt("MaxLevel");
			return base.Initialize();
		}
	}
}
