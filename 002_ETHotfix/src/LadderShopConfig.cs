/*
 * Declares the ladder shop's config table and its row type: the category tells the shared play
 * shop base which row class and file to load, and each row reads its columns lazily, on the first
 * read of any property.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 竞技商店: goods listed by their lock type (MLockType).
	/// </summary>
	[Config(-1073741568)]
	public class LadderShopConfigCategory : PlayShopConfigCategory
	{
		public static LadderShopConfigCategory Instance;

		public override Type ConfigType => typeof(LadderShopConfig);

		public override string ConfigFile => "Shop/LadderShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Instance is set only after base.EndInit has finished.
			Instance = this;
		}
	}

	public class LadderShopConfig : PlayShopConfig
	{
		protected int m_Limit;
		protected int m_SaleCount;
		protected int m_Quality;
		protected int m_CostItem;
		protected int m_CostCount;
		protected ItemType m_BonusType1;
		protected int m_BonusNum1;
		protected int m_BonusId1;
		protected int m_MLockType;

		/// <summary>
		/// Every getter calls Initialize first, so the first read of any property fills all the
		/// columns at once; later calls return early because m_Initialized is then true.
		/// </summary>
		public override int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }
		public override int SaleCount { get { Initialize(); return m_SaleCount; } protected set { m_SaleCount = value; } }
		public override int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public override int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public override int CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }
		public ItemType BonusType1 { get { Initialize(); return m_BonusType1; } protected set { m_BonusType1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		// 1：主线章节达到MLockValue；2：记录1046品质≥5；3：槽位201解锁
		public int MLockType { get { Initialize(); return m_MLockType; } protected set { m_MLockType = value; } }

		public LadderShopConfig()
		{
			// Set in the constructor, so the flag is in place before any Initialize call.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Limit = QueryInt("Limit");
			SaleCount = QueryInt("SaleCount");
			Quality = QueryInt("Quality");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			// This column is parsed into the ItemType enum, not kept as a plain int.
			BonusType1 = QueryEnum<ItemType>("BonusType1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId1 = QueryInt("BonusId1");
			MLockType = QueryInt("MLockType");
			return base.Initialize();
		}
	}
}
