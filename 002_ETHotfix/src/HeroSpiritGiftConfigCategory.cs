/*
 * Defines the gift packs of a hero spirit activity, built on ActivityConfigCategory and
 * ActivityConfig, so most scalar properties here override members of that base, while the five
 * bonus slots are declared in this row. Each row carries an id, name, sort order, reset type,
 * condition, product id, normal price, VIP check string, VIP condition and VIP price, an icon and
 * up to five item id and count pairs. The first property read triggers Initialize, which loads all
 * columns by name once.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroSpiritGiftConfigCategory : ActivityConfigCategory
    {
		/// <summary>
		/// Static handle to the loaded table, assigned in EndInit; it is shared by all callers and
		/// is replaced if another instance of this category finishes EndInit.
		/// </summary>
		public static HeroSpiritGiftConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroSpiritGiftConfig); } }

		/// <summary>
		/// Loaded from the Activity folder, not Theme.
		/// </summary>
		public override string ConfigFile { get{ return "Activity/HeroSpiritGiftConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    /// <summary>
    /// Every property marked override here must be virtual or abstract on ActivityConfig or its
    /// bases for this class to compile.
    /// </summary>
    public class HeroSpiritGiftConfig: ActivityConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 唯一ID
		/// </summary>
		protected int m_No;
				
		/// <summary>
		/// 名字
		/// </summary>
		protected string m_Name;
				
		/// <summary>
		/// 排序
		/// </summary>
		protected int m_Sort;
				
		/// <summary>
		/// 刷新类型
		/// </summary>
		protected int m_Reset;
				
		/// <summary>
		/// 达成条件
		/// </summary>
		protected int m_Cond;
				
		/// <summary>
		/// 商品ID
		/// </summary>
		protected string m_Product;
				
		/// <summary>
		/// 钻石售价（普通）
		/// </summary>
		protected int m_Price;
				
		/// <summary>
		/// VIP奖励获取标识
		/// </summary>
		protected string m_VipCheck;
				
		/// <summary>
		/// VIP解锁条件
		/// </summary>
		protected int m_VipCond;
				
		/// <summary>
		/// VIP钻石售价（VIP）
		/// </summary>
		protected int m_VipPrice;
				
		/// <summary>
		/// 图标
		/// </summary>
		protected string m_Icon;
				
		/// <summary>
		/// First of five item id and count pairs; each BonusIdN goes with the BonusNumN of the same
		/// N.
		/// </summary>
		protected int m_BonusId1;
				
		protected int m_BonusNum1;
				
		protected int m_BonusId2;
				
		protected int m_BonusNum2;
				
		protected int m_BonusId3;
				
		protected int m_BonusNum3;
				
		protected int m_BonusId4;
				
		protected int m_BonusNum4;
				
		protected int m_BonusId5;
				
		/// <summary>
		/// Fifth and last slot, so a row offers at most five bonus items.
		/// </summary>
		protected int m_BonusNum5;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 唯一ID
		/// </summary>
		public override int No { get{ Initialize(); return m_No; } protected set{ m_No = value; } }
				
		/// <summary>
		/// 名字
		/// </summary>
		public override string Name { get{ Initialize(); return m_Name; } protected set{ m_Name = value; } }
				
		/// <summary>
		/// 排序
		/// </summary>
		public override int Sort { get{ Initialize(); return m_Sort; } protected set{ m_Sort = value; } }
				
		/// <summary>
		/// 刷新类型
		/// </summary>
		public override int Reset { get{ Initialize(); return m_Reset; } protected set{ m_Reset = value; } }
				
		/// <summary>
		/// 达成条件
		/// </summary>
		public override int Cond { get{ Initialize(); return m_Cond; } protected set{ m_Cond = value; } }
				
		/// <summary>
		/// 商品ID
		/// </summary>
		public override string Product { get{ Initialize(); return m_Product; } protected set{ m_Product = value; } }
				
		/// <summary>
		/// 钻石售价（普通）
		/// </summary>
		public override int Price { get{ Initialize(); return m_Price; } protected set{ m_Price = value; } }
				
		/// <summary>
		/// VIP奖励获取标识
		/// </summary>
		public override string VipCheck { get{ Initialize(); return m_VipCheck; } protected set{ m_VipCheck = value; } }
				
		/// <summary>
		/// VIP解锁条件
		/// </summary>
		public override int VipCond { get{ Initialize(); return m_VipCond; } protected set{ m_VipCond = value; } }
				
		/// <summary>
		/// VIP钻石售价（VIP）
		/// </summary>
		public override int VipPrice { get{ Initialize(); return m_VipPrice; } protected set{ m_VipPrice = value; } }
				
		/// <summary>
		/// 图标
		/// </summary>
		public override string Icon { get{ Initialize(); return m_Icon; } protected set{ m_Icon = value; } }
				
		/// <summary>
		/// The bonus properties are declared without override, as members of this class rather than
		/// overrides of ActivityConfig.
		/// </summary>
		public int BonusId1 { get{ Initialize(); return m_BonusId1; } protected set{ m_BonusId1 = value; } }
				
		public int BonusNum1 { get{ Initialize(); return m_BonusNum1; } protected set{ m_BonusNum1 = value; } }
				
		public int BonusId2 { get{ Initialize(); return m_BonusId2; } protected set{ m_BonusId2 = value; } }
				
		public int BonusNum2 { get{ Initialize(); return m_BonusNum2; } protected set{ m_BonusNum2 = value; } }
				
		public int BonusId3 { get{ Initialize(); return m_BonusId3; } protected set{ m_BonusId3 = value; } }
				
		public int BonusNum3 { get{ Initialize(); return m_BonusNum3; } protected set{ m_BonusNum3 = value; } }
				
		public int BonusId4 { get{ Initialize(); return m_BonusId4; } protected set{ m_BonusId4 = value; } }
				
		public int BonusNum4 { get{ Initialize(); return m_BonusNum4; } protected set{ m_BonusNum4 = value; } }
				
		public int BonusId5 { get{ Initialize(); return m_BonusId5; } protected set{ m_BonusId5 = value; } }
				
		public int BonusNum5 { get{ Initialize(); return m_BonusNum5; } protected set{ m_BonusNum5 = value; } }
		
		#endregion
    	
    	public HeroSpiritGiftConfig()
    	{
			// Set to true because this row carries bonus item slots.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// Repeat calls, including the one each getter makes, return false once m_Initialized
			// is set, without querying.
			if(m_Initialized)
				return false;

			No = QueryInt("No");
			Name = QueryString("Name");
			Sort = QueryInt("Sort");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Product = QueryString("Product");
			Price = QueryInt("Price");
			// VipCheck is read as a string, while VipCond and VipPrice are integers.
			VipCheck = QueryString("VipCheck");
			VipCond = QueryInt("VipCond");
			VipPrice = QueryInt("VipPrice");
			Icon = QueryString("Icon");
			// The ten bonus columns are read pair by pair, each id followed by its count.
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
			
			// On a first run the return value comes from base.Initialize.
			return base.Initialize();
		}
    }
}
