/*
 * Holds one row of the link-skill table with a single LinkQuality value; its getter calls
 * Initialize, which reads the "LinkQuality" column once and returns false early on later calls.
 */
using System;

namespace ETHotfix
{
    public class UnitLinkSkillConfig : ETModel.IConfig
    {
        #region 字段属性

		protected Int32 m_LinkQuality;

		public Int32 LinkQuality
		{
			get
			{
				Initialize();
				return m_LinkQuality;
			}
			protected set
			{
				m_LinkQuality = value;
			}
		}

        #endregion

        public UnitLinkSkillConfig() : base()
        {
            this.m_HasBonus = false;
        }

        public override Boolean Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            this.LinkQuality = this.QueryInt("LinkQuality");

            return base.Initialize();
        }
    }
}
