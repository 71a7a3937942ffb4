using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One throne row: its quality, the item its pieces break down into (DItemNum of DItem for each
	/// piece) and its skill (leveled by the star row of its quality).
	/// </summary>
	public class ThroneConfig : IConfig
	{
		protected int m_Quality;
		protected int m_DItem;
		protected int m_DItemNum;
		protected int m_Skill;

		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int DItem { get { Initialize(); return m_DItem; } protected set { m_DItem = value; } }
		public int DItemNum { get { Initialize(); return m_DItemNum; } protected set { m_DItemNum = value; } }
		// The skill's main id (UnitSkillComponent compares it with a skill's MainID); ThroneHelper.GetSkillKey levels it.
		public int Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = QueryInt("Quality");
			DItem = QueryInt("DItem");
			DItemNum = QueryInt("DItemNum");
			Skill = QueryInt("Skill");
			return base.Initialize();
		}
	}
}
