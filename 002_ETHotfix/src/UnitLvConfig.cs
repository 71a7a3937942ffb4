/*
 * Describes one row with an Upper value and three skill counts (Skill, PurpleSkill and
 * GreenSkill), all integers parsed on the first getter call. No category class is defined in this
 * file.
 */
using ETModel;

namespace  ETHotfix
{
	
	/// <summary>
	/// UnitLvConfig
	/// </summary>
	public class UnitLvConfig : IConfig
    {

        protected int m_Upper;
		/// <summary>
		/// 等级上限,Upper
		/// </summary>
		public int Upper
		{
			get
			{
				this.Initialize();
				return m_Upper;
			}
			protected set
			{
				m_Upper = value;
			}
		}

		protected int m_Skill;
		/// <summary>
		/// 诸神技能数,Skill
		/// </summary>
		public int Skill
		{
			get
			{
				this.Initialize();
				return m_Skill;
			}
			protected set
			{
				m_Skill = value;
			}
		}

		protected int m_PurpleSkill;
		/// <summary>
		/// 紫色技能数,PurpleSkill
		/// </summary>
		public int PurpleSkill
		{
			get
			{
				this.Initialize();
				return m_PurpleSkill;
			}
			protected set
			{
				m_PurpleSkill = value;
			}
		}

		protected int m_GreenSkill;
		/// <summary>
		/// 绿色技能数,GreenSkill
		/// </summary>
		public int GreenSkill
		{
			get
			{
				this.Initialize();
				return m_GreenSkill;
			}
			protected set
			{
				m_GreenSkill = value;
			}
		}

		public UnitLvConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false; otherwise it reads four columns and
		/// returns base.Initialize's result. Setters write the fields directly, so these
		/// assignments do not re-enter this method.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Upper = base.QueryInt("Upper");
			this.Skill = base.QueryInt("Skill");
			this.PurpleSkill = base.QueryInt("PurpleSkill");
			this.GreenSkill = base.QueryInt("GreenSkill");
			return base.Initialize();
		}
	}
}
