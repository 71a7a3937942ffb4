/*
 * Loads the "Shop/TrialShopConfig" table through a PlayShopConfigCategory subclass that publishes
 * itself as Instance in EndInit. Each row overrides the five PlayShopConfig members Limit,
 * SaleCount, Quality, CostItem and CostCount. It also adds one typed bonus (an ItemType, an id and
 * a count) plus an IsRandom flag. All of these are parsed together by Initialize on the first
 * getter call.
 */
using System;
using ETModel;

namespace  ETHotfix
{
    /// <summary>
    /// 試煉商店
    /// </summary>
	[Config(-1073741568)]
	public class TrialShopConfigCategory : PlayShopConfigCategory
	{
		
		public static TrialShopConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(TrialShopConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Shop/TrialShopConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			TrialShopConfigCategory.Instance = this;
		}
	}

	public class TrialShopConfig : PlayShopConfig
	{
		
		/// <summary>
		/// These five properties override PlayShopConfig members, so code holding a PlayShopConfig
		/// reference still gets this row's lazily parsed values.
		/// </summary>
		protected int m_Limit;
		/// <summary>
		/// 限购次数,Limit
		/// </summary>
		public override int Limit
		{
			get
			{
				this.Initialize();
				return m_Limit;
			}
			protected set
			{
				m_Limit = value;
			}
		}
		
		protected int m_SaleCount;
		/// <summary>
		/// 出售数量,SaleCount
		/// </summary>
		public override int SaleCount
		{
			get
			{
				this.Initialize();
				return m_SaleCount;
			}
			protected set
			{
				m_SaleCount = value;
			}
		}
		
		protected int m_Quality;
		/// <summary>
		/// 品质,Quality
		/// </summary>
		public override int Quality
		{
			get
			{
				this.Initialize();
				return m_Quality;
			}
			protected set
			{
				m_Quality = value;
			}
		}
		
		protected int m_CostItem;
		/// <summary>
		/// 花费物品,CostItem
		/// </summary>
		public override int CostItem
		{
			get
			{
				this.Initialize();
				return m_CostItem;
			}
			protected set
			{
				m_CostItem = value;
			}
		}
		
		protected int m_CostCount;
		/// <summary>
		/// 花费数量,CostCount
		/// </summary>
		public override int CostCount
		{
			get
			{
				this.Initialize();
				return m_CostCount;
			}
			protected set
			{
				m_CostCount = value;
			}
		}
		
		/// <summary>
		/// BonusType1, BonusId1 and BonusNum1 together describe the single bonus of a row; the type
		/// is parsed as the ItemType enum.
		/// </summary>
		protected ItemType m_BonusType1;
		/// <summary>
		/// 奖励类型1,BonusType1
		/// </summary>
		public ItemType BonusType1
		{
			get
			{
				this.Initialize();
				return m_BonusType1;
			}
			protected set
			{
				m_BonusType1 = value;
			}
		}
		
		protected int m_BonusNum1;
		/// <summary>
		/// 奖励数量1,BonusNum1
		/// </summary>
		public int BonusNum1
		{
			get
			{
				this.Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		protected int m_BonusId1;
		/// <summary>
		/// 奖励编号1,BonusId1
		/// </summary>
		public int BonusId1
		{
			get
			{
				this.Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}
		
        /// <summary>
        /// IsRandom is the only column that sets this row apart from TrialTowerShopConfig, which
        /// has the same other eight columns.
        /// </summary>
        protected bool m_IsRandom;
        public bool IsRandom
        {
            get
            {
                this.Initialize();
                return this.m_IsRandom;
            }
            protected set
            {
                this.m_IsRandom = value;
            }
        }

		/// <summary>
		/// The m_HasBonus flag is fixed to true for every row of this type.
		/// </summary>
		public TrialShopConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Reads nine columns: QueryEnum turns BonusType1 into an ItemType, and QueryBoolean reads
		/// IsRandom. Once m_Initialized is set, this returns false without reading; otherwise it
		/// returns base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Limit = base.QueryInt("Limit");
			this.SaleCount = base.QueryInt("SaleCount");
			this.Quality = base.QueryInt("Quality");
			this.CostItem = base.QueryInt("CostItem");
			this.CostCount = base.QueryInt("CostCount");
			this.BonusType1 = base.QueryEnum<ItemType>("BonusType1");
			this.BonusNum1 = base.QueryInt("BonusNum1");
			this.BonusId1 = base.QueryInt("BonusId1");
			this.IsRandom = base.QueryBoolean("IsRandom");
			return base.Initialize();
		}
	}
}
