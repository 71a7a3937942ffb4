using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    /// <summary>
    /// The attribute argument is shared by every category in this set, so copy it as it stands when
    /// adding a new table.
    /// </summary>
    [Config(-1073741568)]
    public class HeroBoostGiftConfig_2051Category : ThemeConfigCategory
    {
		/// <summary>
		/// Stays null until EndInit has run, so callers must not read it during loading.
		/// </summary>
		public static HeroBoostGiftConfig_2051Category Instance;

		/// <summary>
		/// Tells the loader which record type to build for each row of ConfigFile.
		/// </summary>
		public override System.Type ConfigType { get{ return typeof(HeroBoostGiftConfig_2051); } }

		/// <summary>
		/// Path relative to the config root; the record type's fields must match the columns of
		/// this file.
		/// </summary>
		public override string ConfigFile { get{ return "Theme/HeroBoostGiftConfig_2051"; } }
	
		/// <summary>
		/// Instance is assigned only after base.EndInit returns, so code reading Instance never
		/// sees a category whose base setup is unfinished.
		/// </summary>
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    /// <summary>
    /// One gift pack row. Loops, No, Name, Cond, UnlockType, UnlockValue, Product, Price and Icon
    /// override base members, so code holding a ThemeConfig reads these values too.
    /// BonusId/BonusNum pairs 1 to 5 are only on this type.
    /// </summary>
    public class HeroBoostGiftConfig_2051: ThemeConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 循环类型
		/// </summary>
		protected int m_Loops;
				
		/// <summary>
		/// 唯一ID
		/// </summary>
		protected int m_No;
				
		/// <summary>
		/// 名字
		/// </summary>
		protected string m_Name;
				
		/// <summary>
		/// 达成条件
		/// </summary>
		protected int m_Cond;
				
		/// <summary>
		/// 解锁条件
		/// </summary>
		protected int m_UnlockType;
				
		/// <summary>
		/// 解锁条件数值
		/// </summary>
		protected int m_UnlockValue;
				
		/// <summary>
		/// 商品ID
		/// </summary>
		protected string m_Product;
				
		/// <summary>
		/// 钻石售价
		/// </summary>
		protected int m_Price;
				
		/// <summary>
		/// 图标
		/// </summary>
		protected string m_Icon;
				
		/// <summary>
		/// 礼包1物品ID
		/// </summary>
		protected int m_BonusId1;
				
		/// <summary>
		/// 礼包1数量
		/// </summary>
		protected int m_BonusNum1;
				
		/// <summary>
		/// 礼包2物品ID
		/// </summary>
		protected int m_BonusId2;
				
		/// <summary>
		/// 礼包2数量
		/// </summary>
		protected int m_BonusNum2;
				
		/// <summary>
		/// 礼包3物品ID
		/// </summary>
		protected int m_BonusId3;
				
		/// <summary>
		/// 礼包3数量
		/// </summary>
		protected int m_BonusNum3;
				
		/// <summary>
		/// 礼包4物品ID
		/// </summary>
		protected int m_BonusId4;
				
		/// <summary>
		/// 礼包4数量
		/// </summary>
		protected int m_BonusNum4;
				
		/// <summary>
		/// 礼包5物品ID
		/// </summary>
		protected int m_BonusId5;
				
		/// <summary>
		/// 礼包5数量
		/// </summary>
		protected int m_BonusNum5;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 循环类型
		/// </summary>
		public override int Loops { get{ Initialize(); return m_Loops; } protected set{ m_Loops = value; } }
				
		/// <summary>
		/// 唯一ID
		/// </summary>
		public override int No { get{ Initialize(); return m_No; } protected set{ m_No = value; } }
				
		/// <summary>
		/// 名字
		/// </summary>
		public override string Name { get{ Initialize(); return m_Name; } protected set{ m_Name = value; } }
				
		/// <summary>
		/// 达成条件
		/// </summary>
		public override int Cond { get{ Initialize(); return m_Cond; } protected set{ m_Cond = value; } }
				
		/// <summary>
		/// 解锁条件
		/// </summary>
		public override int UnlockType { get{ Initialize(); return m_UnlockType; } protected set{ m_UnlockType = value; } }
				
		/// <summary>
		/// 解锁条件数值
		/// </summary>
		public override int UnlockValue { get{ Initialize(); return m_UnlockValue; } protected set{ m_UnlockValue = value; } }
				
		/// <summary>
		/// 商品ID
		/// </summary>
		public override string Product { get{ Initialize(); return m_Product; } protected set{ m_Product = value; } }
				
		/// <summary>
		/// 钻石售价
		/// </summary>
		public override int Price { get{ Initialize(); return m_Price; } protected set{ m_Price = value; } }
				
		/// <summary>
		/// 图标
		/// </summary>
		public override string Icon { get{ Initialize(); return m_Icon; } protected set{ m_Icon = value; } }
				
		/// <summary>
		/// 礼包1物品ID
		/// </summary>
		public int BonusId1 { get{ Initialize(); return m_BonusId1; } protected set{ m_BonusId1 = value; } }
				
		/// <summary>
		/// 礼包1数量
		/// </summary>
		public int BonusNum1 { get{ Initialize(); return m_BonusNum1; } protected set{ m_BonusNum1 = value; } }
				
		/// <summary>
		/// 礼包2物品ID
		/// </summary>
		public int BonusId2 { get{ Initialize(); return m_BonusId2; } protected set{ m_BonusId2 = value; } }
				
		/// <summary>
		/// 礼包2数量
		/// </summary>
		public int BonusNum2 { get{ Initialize(); return m_BonusNum2; } protected set{ m_BonusNum2 = value; } }
				
		/// <summary>
		/// 礼包3物品ID
		/// </summary>
		public int BonusId3 { get{ Initialize(); return m_BonusId3; } protected set{ m_BonusId3 = value; } }
				
		/// <summary>
		/// 礼包3数量
		/// </summary>
		public int BonusNum3 { get{ Initialize(); return m_BonusNum3; } protected set{ m_BonusNum3 = value; } }
				
		/// <summary>
		/// 礼包4物品ID
		/// </summary>
		public int BonusId4 { get{ Initialize(); return m_BonusId4; } protected set{ m_BonusId4 = value; } }
				
		/// <summary>
		/// 礼包4数量
		/// </summary>
		public int BonusNum4 { get{ Initialize(); return m_BonusNum4; } protected set{ m_BonusNum4 = value; } }
				
		/// <summary>
		/// 礼包5物品ID
		/// </summary>
		public int BonusId5 { get{ Initialize(); return m_BonusId5; } protected set{ m_BonusId5 = value; } }
				
		/// <summary>
		/// 礼包5数量
		/// </summary>
		public int BonusNum5 { get{ Initialize(); return m_BonusNum5; } protected set{ m_BonusNum5 = value; } }
		
		#endregion
    	
    	/// <summary>
    	/// The pack carries the five BonusId/BonusNum pairs, so m_HasBonus is set to true here.
    	/// </summary>
    	public HeroBoostGiftConfig_2051()
    	{
			m_HasBonus = true;
		}
		
		/// <summary>
		/// Fills every field from the row on the first read of any property; later calls return
		/// false at once without querying again. Each getter calls this method, but assignments
		/// here use the protected setters, which do not call it, so there is no recursion.
		/// </summary>
		public override bool Initialize()
		{
			// This guard makes repeated getter calls cheap; if it were removed, every property
			// read would query all nineteen columns again.
			if(m_Initialized)
				return false;

			// Column names must match the data file exactly, since each query looks up a field by
			// this name.
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Name = QueryString("Name");
			Cond = QueryInt("Cond");
			UnlockType = QueryInt("UnlockType");
			UnlockValue = QueryInt("UnlockValue");
			Product = QueryString("Product");
			Price = QueryInt("Price");
			Icon = QueryString("Icon");
			// Each id is read directly before its count, so slot n of the bonus always pairs
			// BonusIdn with BonusNumn.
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
			
			// The base call comes last so that its return value is the result of this first
			// initialization.
			return base.Initialize();
		}
    }
}
