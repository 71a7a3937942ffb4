/*
 * Describes a row of three skill pairs, each an id with its level: Skill and SkillLv, CommonSkill
 * and CommonSkillLv, NormalSkill and NormalSkillLv. All six are integers filled by Initialize on
 * the first getter call. No category class is defined in this file.
 */
using ETModel;

namespace  ETHotfix
{
	
	public class UnitQualitySkillConfig : IConfig
        {

		/// <summary>
		/// These fields are 0 until Initialize runs, so subclasses that read the m_ fields directly
		/// rather than through the getters would see that default.
		/// </summary>
		protected int m_Skill;
		/// <summary>
		/// 神技编号,Skill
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
		
		protected int m_SkillLv;
		/// <summary>
		/// 神技等级,SkillLv
		/// </summary>
		public int SkillLv
		{
			get
			{
				this.Initialize();
				return m_SkillLv;
			}
			protected set
			{
				m_SkillLv = value;
			}
		}
		
		protected int m_CommonSkill;
		/// <summary>
		/// 通用技能编号,CommonSkill
		/// </summary>
		public int CommonSkill
		{
			get
			{
				this.Initialize();
				return m_CommonSkill;
			}
			protected set
			{
				m_CommonSkill = value;
			}
		}
		
		protected int m_CommonSkillLv;
		/// <summary>
		/// 通用技能等级,CommonSkillLv
		/// </summary>
		public int CommonSkillLv
		{
			get
			{
				this.Initialize();
				return m_CommonSkillLv;
			}
			protected set
			{
				m_CommonSkillLv = value;
			}
		}
		
		protected int m_NormalSkill;
		/// <summary>
		/// 普通技能编号,NormalSkill
		/// </summary>
		public int NormalSkill
		{
			get
			{
				this.Initialize();
				return m_NormalSkill;
			}
			protected set
			{
				m_NormalSkill = value;
			}
		}
		
		protected int m_NormalSkillLv;
		/// <summary>
		/// 普通技能等级,NormalSkillLv
		/// </summary>
		public int NormalSkillLv
		{
			get
			{
				this.Initialize();
				return m_NormalSkillLv;
			}
			protected set
			{
				m_NormalSkillLv = value;
			}
		}
		
		public UnitQualitySkillConfig()
		{
			m_HasBonus = false;
		}
		
		/// <summary>
		/// Once m_Initialized is set, this returns false; otherwise it reads the six columns, each
		/// id just before its level, and returns base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Skill = base.QueryInt("Skill");
			this.SkillLv = base.QueryInt("SkillLv");
			this.CommonSkill = base.QueryInt("CommonSkill");
			this.CommonSkillLv = base.QueryInt("CommonSkillLv");
			this.NormalSkill = base.QueryInt("NormalSkill");
			this.NormalSkillLv = base.QueryInt("NormalSkillLv");
			return base.Initialize();
		}
	}
}
