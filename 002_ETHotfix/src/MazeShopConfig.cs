/*
 * Registers the maze shop table under a play-shop category and defines its row type. The category
 * names its row type and a path under "Shop/", then publishes itself in Instance after
 * base.EndInit. Each MazeShopConfig row lazily reads limits, quality, a single cost item and
 * count, a typed reward and a random flag. The load happens on the first property access, and the
 * values go through protected setters before the base initializer runs.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MazeShopConfigCategory : PlayShopConfigCategory
	{
		/// <summary>
		/// Typed static handle hiding the base one. It is null until EndInit runs.
		/// </summary>
		public new static MazeShopConfigCategory Instance;
		public override Type ConfigType => typeof(MazeShopConfig);
		public override string ConfigFile => "Shop/MazeShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class MazeShopConfig : PlayShopConfig
	{
		protected int m_Limit;

		protected int m_SaleCount;

		protected int m_Quality;

		protected int m_CostItem;

		protected int m_CostCount;

		/// <summary>
		/// The reward kind is stored as the ItemType enum rather than a raw integer.
		/// </summary>
		protected ItemType m_BonusType1;

		protected int m_BonusNum1;

		protected int m_BonusId1;

		protected bool m_IsRandom;

		public override int Limit
		{
			get
			{
				// Any property read triggers the one-time load of all nine columns.
				Initialize();
				return m_Limit;
			}
			protected set
			{
				m_Limit = value;
			}
		}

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

		public bool IsRandom
		{
			get
			{
				Initialize();
				return m_IsRandom;
			}
			protected set
			{
				m_IsRandom = value;
			}
		}

		public MazeShopConfig()
			: base()
		{
			// Set in the constructor so the reward flag is true before the first lazy load.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				// Returns false on every call after the first successful load.
				return false;
			}
			Limit = QueryInt("Limit");
			SaleCount = QueryInt("SaleCount");
			Quality = QueryInt("Quality");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			// QueryEnum converts the BonusType1 column into an ItemType value.
			BonusType1 = QueryEnum<ItemType>("BonusType1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId1 = QueryInt("BonusId1");
			// The random flag is read as a boolean column.
			IsRandom = QueryBoolean("IsRandom");
			// Base initialization follows only after all nine fields here are stored.
			return base.Initialize();
		}
	}
}
