/*
 * Defines the base-shop category and its item rows on top of the play-shop base classes. The
 * category binds PlayShopConfigCategory to PartShopConfig rows and the Shop/PartShopConfig file,
 * and publishes itself as Instance after EndInit. A row overrides the shop members Limit,
 * SaleCount, Quality, CostItem and CostCount. It also adds one bonus entry made of an ItemType, an
 * id, a number and Seed1, and Initialize reads all nine columns once.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>基地商城配置</summary>
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PartShopConfigCategory: PlayShopConfigCategory
	{
		/// <summary>
		/// Null until EndInit, and later instances overwrite it.
		/// </summary>
		public static PartShopConfigCategory Instance;
		public override System.Type ConfigType => typeof(PartShopConfig);
		public override string ConfigFile => "Shop/PartShopConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			// Assigned after base.EndInit returns, so a throw there leaves Instance unchanged.
			Instance = this;
		}
	}

	public class PartShopConfig: PlayShopConfig
	{
		protected int m_Limit;
		public override int Limit
		{
			get
			{
				Initialize();
				return m_Limit;
			}
			protected set
			{
				m_Limit = value;
			}
		}
		protected int m_SaleCount;
		public override int SaleCount
		{
			get
			{
				Initialize();
				return m_SaleCount;
			}
			protected set
			{
				m_SaleCount = value;
			}
		}
		protected int m_Quality;
		public override int Quality
		{
			get
			{
				Initialize();
				return m_Quality;
			}
			protected set
			{
				m_Quality = value;
			}
		}
		/// <summary>购买扣除类型</summary>
		protected int m_CostItem;
		/// <summary>购买扣除类型</summary>
		public override int CostItem
		{
			get
			{
				Initialize();
				return m_CostItem;
			}
			protected set
			{
				m_CostItem = value;
			}
		}
		/// <summary>需求代币数量</summary>
		protected int m_CostCount;
		/// <summary>需求代币数量</summary>
		public override int CostCount
		{
			get
			{
				Initialize();
				return m_CostCount;
			}
			protected set
			{
				m_CostCount = value;
			}
		}
		/// <summary>
		/// Unlike the other bonus rows here, this bonus entry carries a type, BonusType1, held as
		/// the ItemType enum.
		/// </summary>
		protected ItemType m_BonusType1;
		public ItemType BonusType1
		{
			get
			{
				Initialize();
				return m_BonusType1;
			}
			protected set
			{
				m_BonusType1 = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		protected int m_Seed1;
		public int Seed1
		{
			get
			{
				Initialize();
				return m_Seed1;
			}
			protected set
			{
				m_Seed1 = value;
			}
		}
		/// <summary>
		/// m_HasBonus is true for the single bonus entry.
		/// </summary>
		public PartShopConfig(): base()
		{
			m_HasBonus = true;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			m_Limit = QueryInt("Limit");
			m_SaleCount = QueryInt("SaleCount");
			m_Quality = QueryInt("Quality");
			m_CostItem = QueryInt("CostItem");
			m_CostCount = QueryInt("CostCount");
			// QueryEnum<ItemType> turns the BonusType1 column into the enum; every other column is
			// a plain integer.
			m_BonusType1 = QueryEnum<ItemType>("BonusType1");
			m_BonusId1 = QueryInt("BonusId1");
			m_BonusNum1 = QueryInt("BonusNum1");
			m_Seed1 = QueryInt("Seed1");
			return base.Initialize();
		}
	}
}
