/*
 * Wish-draw theme table for 6030. The category gives the row type and data path and assigns itself
 * to Instance at the end of loading. Every property getter calls Initialize first. While
 * m_Initialized is false, Initialize reads every column by name with the base Query helpers,
 * writes them through protected setters, and then calls base.Initialize.
 */
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeWishDrawConfig_6030Category : ThemeConfigCategory
	{
		/// <summary>
		/// Null until EndInit has completed on the loaded category.
		/// </summary>
		public static ThemeWishDrawConfig_6030Category Instance;
		
		public override System.Type ConfigType
		{
			get
			{
				return typeof(ThemeWishDrawConfig_6030);
			}
		}
		
		/// <summary>
		/// This table's data path relative to the config root; a different string means a different
		/// file.
		/// </summary>
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeWishDrawConfig_6030";
			}
		}

		public override void EndInit()
		{
			// Running the base end-of-load work first ensures Instance is set only on a finished
			// category.
			base.EndInit();
			Instance = this;
		}
	}
	
    /// <summary>
    /// One table row. Eight properties override members declared on ThemeConfig, so base-typed
    /// callers still see them; the Bonus pairs and SuperValue are specific to this class.
    /// </summary>
    public class ThemeWishDrawConfig_6030 : ThemeConfig
    {
					// 单个许愿池需要许愿的次数
					protected int m_Loops;

					// 许愿池ID
					protected int m_No;

					// 许愿池名称
					protected string m_Name;

					// 奖池重置周期
					protected int m_Reset;

					// 许愿池开启条件
					protected int m_Cond;

					// 购买所需道具
					protected string m_Product;

					// 购买价格
					protected int m_Price;

					// 排行榜图标
					protected string m_Icon;

					// 许愿奖励ID1
					protected int m_BonusId1;

					// 许愿奖励1数量
					protected int m_BonusNum1;

					// 许愿奖励ID2
					protected int m_BonusId2;

					// 许愿奖励2数量
					protected int m_BonusNum2;

					// 许愿奖励ID3
					protected int m_BonusId3;

					// 许愿奖励3数量
					protected int m_BonusNum3;

					// 许愿奖励ID4
					protected int m_BonusId4;

					// 许愿奖励4数量
					protected int m_BonusNum4;

					// SuperValue
					protected bool m_SuperValue;


		/// <summary>
		/// 单个许愿池需要许愿的次数
		/// </summary>
		public override int Loops
		{
			get
			{
				// Touching any property can trigger the reads for the entire row.
				Initialize();

				return m_Loops;
			}
			// The setter never calls Initialize, which is what lets Initialize assign through it
			// without recursing.
			protected set
			{
				m_Loops = value;
			}
		}
					
		/// <summary>
		/// 许愿池ID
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
		/// 许愿池名称
		/// </summary>
		public override string Name
		{
			get
			{
				Initialize();

				return m_Name;
			}
			protected set
			{
				m_Name = value;
			}
		}
					
		/// <summary>
		/// 奖池重置周期
		/// </summary>
		public override int Reset
		{
			get
			{
				Initialize();

				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
			}
		}
					
		/// <summary>
		/// 许愿池开启条件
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
		/// 购买所需道具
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
		/// 购买价格
		/// </summary>
		public override int Price
		{
			get
			{
				Initialize();

				return m_Price;
			}
			protected set
			{
				m_Price = value;
			}
		}
					
		/// <summary>
		/// 排行榜图标
		/// </summary>
		public override string Icon
		{
			get
			{
				Initialize();

				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}
					
		/// <summary>
		/// 许愿奖励ID1
		/// </summary>
		public  int BonusId1
		{
			// BonusId and BonusNum form four reward pairs matched by digit, and the pairing exists
			// only in their names.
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
		/// 许愿奖励1数量
		/// </summary>
		public  int BonusNum1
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
		/// 许愿奖励ID2
		/// </summary>
		public  int BonusId2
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
		/// 许愿奖励2数量
		/// </summary>
		public  int BonusNum2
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
		/// 许愿奖励ID3
		/// </summary>
		public  int BonusId3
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
		/// 许愿奖励3数量
		/// </summary>
		public  int BonusNum3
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
		/// 许愿奖励ID4
		/// </summary>
		public  int BonusId4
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
		/// 许愿奖励4数量
		/// </summary>
		public  int BonusNum4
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
		/// SuperValue
		/// </summary>
		public  bool SuperValue
		{
			get
			{
				Initialize();

				return m_SuperValue;
			}
			protected set
			{
				m_SuperValue = value;
			}
		}

		
		/// <summary>
		/// The inherited m_HasBonus flag is set to true for all rows of this type.
		/// </summary>
		public ThemeWishDrawConfig_6030() {
			m_HasBonus = true;
		}
		
		public override bool Initialize() {
			// With m_Initialized already set, this returns false and changes nothing, so later
			// getter calls do no re-reading.
			if (m_Initialized) { return false; }
			
			// The key strings name the data columns; renaming a property does not change the
			// column it reads.
			Loops = base.QueryInt("Loops");
			No = base.QueryInt("No");
			Name = base.QueryString("Name");
			Reset = base.QueryInt("Reset");
			Cond = base.QueryInt("Cond");
			Product = base.QueryString("Product");
			Price = base.QueryInt("Price");
			Icon = base.QueryString("Icon");
			BonusId1 = base.QueryInt("BonusId1");
			BonusNum1 = base.QueryInt("BonusNum1");
			BonusId2 = base.QueryInt("BonusId2");
			BonusNum2 = base.QueryInt("BonusNum2");
			BonusId3 = base.QueryInt("BonusId3");
			BonusNum3 = base.QueryInt("BonusNum3");
			BonusId4 = base.QueryInt("BonusId4");
			BonusNum4 = base.QueryInt("BonusNum4");
			SuperValue = base.QueryBoolean("SuperValue");
			// Called once all seventeen columns are in place; this method returns the base result,
			// which the getters ignore.
			return base.Initialize();
		}
    }
}
