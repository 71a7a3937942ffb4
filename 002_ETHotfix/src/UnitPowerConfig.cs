/*
 * Holds one row of the unit power table, looked up by unit id in UnitPowerConfigCategory. The
 * eight integer columns are named after quality tiers, and GetPower reads them by name through
 * QueryInt rather than through these properties. Hp, Atk and Def are float arrays whose positions
 * line up with the category's list of part qualities. Getters call Initialize first, which fills
 * all columns once and returns false on later calls.
 */
using System;

namespace ETHotfix
{
    public class UnitPowerConfig : ETModel.IConfig
    {
        #region 字段属性

        protected int m_Purple;

		public int Purple
		{
			get
			{
				Initialize();
				return m_Purple;
			}
			protected set
			{
				m_Purple = value;
			}
		}
        
		protected int m_Orange;

		public int Orange
		{
			get
			{
				Initialize();
				return m_Orange;
			}
			protected set
			{
				m_Orange = value;
			}
		}

		protected int m_OrangePlus;

		public int OrangePlus
		{
			get
			{
				Initialize();
				return m_OrangePlus;
			}
			protected set
			{
				m_OrangePlus = value;
			}
		}

		protected int m_Orange2;

		public int Orange2
		{
			get
			{
				Initialize();
				return m_Orange2;
			}
			protected set
			{
				m_Orange2 = value;
			}
		}



		protected int m_RedPlus;

		public int RedPlus
		{
			get
			{
				Initialize();
				return m_RedPlus;
			}
			protected set
			{
				m_RedPlus = value;
			}
		}

		protected int m_Red2;

		public int Red2
		{
			get
			{
				Initialize();
				return m_Red2;
			}
			protected set
			{
				m_Red2 = value;
			}
		}

		protected int m_Red3;

		public int Red3
		{
			get
			{
				Initialize();
				return m_Red3;
			}
			protected set
			{
				m_Red3 = value;
			}
		}

		protected int m_Red4;

		public int Red4
		{
			get
			{
				Initialize();
				return m_Red4;
			}
			protected set
			{
				m_Red4 = value;
			}
		}

		/// <summary>
		/// Entry i belongs to the i-th quality in UnitPowerConfigCategory.m_PartQualities.
		/// GetAddition clamps the index to the array length, but GetMaxAddition does not.
		/// </summary>
		protected float[] m_Hp;

		public float[] Hp
		{
			get
			{
				Initialize();
				return m_Hp;
			}
			protected set
			{
				m_Hp = value;
			}
		}

		protected float[] m_Atk;

		public float[] Atk
		{
			get
			{
				Initialize();
				return m_Atk;
			}
			protected set
			{
				m_Atk = value;
			}
		}

		protected float[] m_Def;

		public float[] Def
		{
			get
			{
				Initialize();
				return m_Def;
			}
			protected set
			{
				m_Def = value;
			}
		}



        #endregion

        /// <summary>
        /// Power rows carry no bonus items.
        /// </summary>
        public UnitPowerConfig() : base()
        {
            m_HasBonus = false;
        }

        public override Boolean Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            this.Purple = this.QueryInt("Purple");
            this.Orange = this.QueryInt("Orange");
            this.OrangePlus = this.QueryInt("OrangePlus");
            this.Orange2 = this.QueryInt("Orange2");
            this.RedPlus = this.QueryInt("RedPlus");
            this.Red2 = this.QueryInt("Red2");
            this.Red3 = this.QueryInt("Red3");
            this.Red4 = this.QueryInt("Red4");
            this.Hp = this.QueryFloatArrayS("Hp");
            this.Atk = this.QueryFloatArrayS("Atk");
            this.Def = this.QueryFloatArrayS("Def");
            return base.Initialize();
        }
    }
}
