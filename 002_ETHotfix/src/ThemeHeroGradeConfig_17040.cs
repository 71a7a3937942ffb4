/*
 * Holds one config row with fifteen columns: a loop count, a sequence number, two condition
 * values, a product string and five bonus item/count pairs. Every property getter first calls
 * Initialize. Initialize reads all columns through the inherited Query helpers and stores them via
 * the protected setters, then returns base.Initialize. Go through the properties rather than the
 * m_ fields, because the fields hold real values only after that first read.
 */
using Newtonsoft.Json;
using NLog;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
	public class ThemeHeroGradeConfig_17040 : ThemeConfig
	{
		/// <summary>
		/// Backing fields start at 0 or null and keep those defaults until Initialize copies the
		/// row's columns into them.
		/// </summary>
		protected int m_Loops = 0;
		protected int m_No = 0;
		protected int m_Cond = 0;
		protected int m_Cond2 = 0;
		protected string m_Product = null;
		protected int m_BonusId1 = 0;
		protected int m_BonusNum1 = 0;
		protected int m_BonusId2 = 0;
		protected int m_BonusNum2 = 0;
		protected int m_BonusId3 = 0;
		protected int m_BonusNum3 = 0;
		protected int m_BonusId4 = 0;
		protected int m_BonusNum4 = 0;
		protected int m_BonusId5 = 0;
		protected int m_BonusNum5 = 0;

		/// <summary>
		///  循环次数
		/// </summary>
		public override int Loops
		{
			get
			{
				// Whichever property is read first fills every field in one pass. The setters
				// never call Initialize, so Initialize can assign through them without recursing
				// back into itself.
				Initialize();
				return m_Loops;
			}
			protected set
			{
				m_Loops = value;
			}
		}
		/// <summary>
		///  序号
		/// </summary>
		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}
		/// <summary>
		///  完成条件编号
		/// </summary>
		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}
		/// <summary>
		///  完成条件目标值
		/// </summary>
		public override int Cond2
		{
			get
			{
				Initialize();
				return m_Cond2;
			}
			protected set
			{
				m_Cond2 = value;
			}
		}
		/// <summary>
		///  产品ID
		/// </summary>
		public override string Product
		{
			get
			{
				Initialize();
				return m_Product;
			}
			protected set
			{
				m_Product = value;
			}
		}
		/// <summary>
		///  奖励道具序号1
		/// </summary>
		public int BonusId1
		{
			// The bonus properties are not overrides, unlike Loops through Product. They can only
			// be reached through this concrete type, not through a ThemeConfig reference.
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
		/// <summary>
		///  奖励道具数量1
		/// </summary>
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
		/// <summary>
		///  奖励道具序号2
		/// </summary>
		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}
		/// <summary>
		///  奖励道具数量2
		/// </summary>
		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}
		/// <summary>
		///  奖励道具序号3
		/// </summary>
		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}
		/// <summary>
		///  奖励道具数量3
		/// </summary>
		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}
		/// <summary>
		///  奖励道具序号4
		/// </summary>
		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}
		/// <summary>
		///  奖励道具数量4
		/// </summary>
		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}
		/// <summary>
		///  奖励道具序号5
		/// </summary>
		public int BonusId5
		{
			get
			{
				Initialize();
				return m_BonusId5;
			}
			protected set
			{
				m_BonusId5 = value;
			}
		}
		/// <summary>
		///  奖励道具数量5
		/// </summary>
		public int BonusNum5
		{
			get
			{
				Initialize();
				return m_BonusNum5;
			}
			protected set
			{
				m_BonusNum5 = value;
			}
		}
		/// <summary>
		/// Sets the inherited m_HasBonus flag to true, matching the five BonusId/BonusNum pairs
		/// this row reads.
		/// </summary>
		public ThemeHeroGradeConfig_17040()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is true, this returns false without touching any field. This
			// class never sets the flag itself, so whether later calls skip the reads depends on
			// base.Initialize.
			if(m_Initialized)
			{
				return false;
			}
			// The key strings are passed as-is to the Query helpers, so each one must match the
			// column name in the data exactly.
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Cond2 = QueryInt("Cond2");
			// Product is the only text column here and is read with QueryString; until then
			// m_Product is null.
			Product = QueryString("Product");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			BonusId5 = QueryInt("BonusId5");
			BonusNum5 = QueryInt("BonusNum5");
			// The base call runs only after every field is assigned, and its result becomes this
			// method's result.
			return base.Initialize();
		}
	}
}
