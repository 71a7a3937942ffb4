/*
 * Pairs a category class with the row class it loads. The category names the row type and data
 * path for a config table; the row lazily reads fifteen columns from that table. The category's
 * EndInit runs the base setup and then stores the category in the static Instance, giving code a
 * static handle to the loaded table. Each row getter calls Initialize first. Initialize copies
 * every column through the Query helpers into protected fields and finishes with base.Initialize.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeHeroGradeConfig_17041Category : ThemeConfigCategory
	{
		/// <summary>
		/// Static handle that stays null until EndInit runs. If EndInit runs on more than one
		/// category object, the last call wins.
		/// </summary>
		public static ThemeHeroGradeConfig_17041Category Instance = null;
		public override Type ConfigType
		{
			get
			{
				// Tells the base category which row class this table's entries are.
				return typeof(ThemeHeroGradeConfig_17041);
			}
		}
		public override string ConfigFile
		{
			get
			{
				// Fixed resource path of the table's data; it has to match where the data actually
				// lives.
				return "Theme/ThemeHeroGradeConfig_17041";
			}
		}
		public override void EndInit()
		{
			// Base setup runs before the assignment, so if base.EndInit throws, Instance is never
			// published.
			base.EndInit();
			Instance = this;
		}
	}
	public class ThemeHeroGradeConfig_17041 : ThemeConfig
	{
		/// <summary>
		/// All fields hold their defaults (0 or null) until the first property read triggers
		/// Initialize.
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
				// Lazy load: the first getter on any column fills all fields. The setters don't
				// call Initialize, so Initialize can use them without recursion.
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
			// BonusId1 through BonusNum5 are new members rather than overrides, so only a
			// ThemeHeroGradeConfig_17041 reference exposes them.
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
		/// Marks the row as carrying bonus data through the inherited m_HasBonus flag, since it
		/// reads five BonusId/BonusNum pairs.
		/// </summary>
		public ThemeHeroGradeConfig_17041()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Skips the reads once m_Initialized is true. This method never sets that flag, so
			// base.Initialize decides whether repeat calls skip the reads.
			if(m_Initialized)
			{
				return false;
			}
			// Each key string must equal its column name in the data, because it goes straight to
			// the Query helper.
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Cond2 = QueryInt("Cond2");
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
			// Runs the base step after all assignments and returns its result unchanged.
			return base.Initialize();
		}
	}
}
