using System;
using ETModel;

namespace  ETHotfix
{
	
	/// <summary>
	/// UnitDismissConfig
	/// </summary>
	[Config(-1073741568)]
	public class UnitDismissConfigCategory : ACategory<UnitDismissConfig>
	{
		
		/// <summary>
		/// Null until EndInit has run for "Unit/UnitDismissConfig".
		/// </summary>
		public static UnitDismissConfigCategory Instance;
		public override Type ConfigType
		{
			get
			{
				return typeof(UnitDismissConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitDismissConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

    /// <summary>
    /// Dismissal row: the coin amount plus the hero dust and unit experience it converts to.
    /// </summary>
    public class UnitDismissConfig : IConfig
    {
        /// <summary>
        /// The id base of each family of rows: a row's id is its family plus the unit quality
        /// (the number 2 is the base CMD_UNIT_DISMISS adds to the quality).
        /// </summary>
        public enum FamilyType
        {
            UnitQuality = 2,
        }

        /// <summary>
        /// The three amounts are independent integers. This code does not relate one to another.
        /// </summary>
        protected int m_DismissCoin;
		/// <summary>
		/// 消耗的战灵币,DismissCoin
		/// </summary>
		public int DismissCoin
		{
			get
			{
				this.Initialize();
				return m_DismissCoin;
			}
			protected set
			{
				m_DismissCoin = value;
			}
		}

		protected int m_HeroDust;
        /// <summary>
        /// 可转化英雄尘埃数量,HeroDust
        /// </summary>
        public int HeroDust
		{
			get
			{
				this.Initialize();
				return m_HeroDust;
			}
			protected set
			{
				m_HeroDust = value;
			}
		}

		protected int m_UnitExp;
        /// <summary>
        /// 可转化战灵强化值,UnitExp
        /// </summary>
        public int UnitExp
        {
            get
            {
                this.Initialize();
                return m_UnitExp;
            }
            protected set
            {
                m_UnitExp = value;
            }
        }

        /// <summary>
        /// Has no reward slots, so HasBonus is false.
        /// </summary>
        public UnitDismissConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Returns false on repeat calls. Otherwise it fills the three amounts, then runs the base
        /// Initialize.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            this.DismissCoin = base.QueryInt("DismissCoin");
            this.HeroDust = base.QueryInt("HeroDust");
            this.UnitExp = base.QueryInt("UnitExp");
            return base.Initialize();
        }
    }
}
