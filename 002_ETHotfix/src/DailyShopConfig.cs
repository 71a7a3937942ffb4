/*
 * Loads the daily shop table from "Shop/DailyShopConfig" as DailyShopConfig rows and publishes the
 * loaded category through the static Instance once EndInit has run. Each row reads its columns
 * lazily: any property getter calls Initialize. On its first run, Initialize fills every field
 * from the row's data and then hands over to the base. After that it returns false without reading
 * the row again.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 每日商店: goods open from a main chapter (Chapter, 0 for all).
	/// </summary>
	[Config(-1073741568)]
	public class DailyShopConfigCategory : PlayShopConfigCategory
	{
		/// <summary>
		/// Null until EndInit has run; callers reach the table through it.
		/// </summary>
		public static DailyShopConfigCategory Instance;

		public override Type ConfigType => typeof(DailyShopConfig);

		public override string ConfigFile => "Shop/DailyShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyShopConfig : PlayShopConfig
	{
		protected int m_Limit;
		protected int m_SaleCount;
		protected int m_Quality;
		protected int m_CostItem;
		protected int m_CostCount;
		protected ItemType m_BonusType1;
		protected int m_BonusNum1;
		protected int m_BonusId1;
		protected int m_Chapter;

		public override int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }
		public override int SaleCount { get { Initialize(); return m_SaleCount; } protected set { m_SaleCount = value; } }
		public override int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public override int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public override int CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }
		public ItemType BonusType1 { get { Initialize(); return m_BonusType1; } protected set { m_BonusType1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }

		public DailyShopConfig()
		{
			// Set in the constructor, so the flag is already true before any column has been read
			// through Initialize.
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
			// The column is read as an ItemType enum value, not as a plain number.
			BonusType1 = QueryEnum<ItemType>("BonusType1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId1 = QueryInt("BonusId1");
			Chapter = QueryInt("Chapter");
			return base.Initialize();
		}
	}
}
