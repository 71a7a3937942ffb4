/*
 * Binds the table at "Theme/ThemeVipPassConfig_3200" to the ThemeVipPassConfig_3200 row type
 * through a category. It also defines the ThemeVipPassConfig row, which has seven base-class
 * columns plus five bonus id/count pairs. Each property getter calls Initialize before returning
 * its field, so the first read of any column loads all of them at once. The category publishes
 * itself through the static Instance only after its base EndInit has finished.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeVipPassConfig_3200Category : ThemeConfigCategory
	{
		
		/// <summary>
		/// Stays null until EndInit runs. A later EndInit on another object of this category
		/// replaces the reference.
		/// </summary>
		public static ThemeVipPassConfig_3200Category Instance;
	
		public override Type ConfigType => typeof(ThemeVipPassConfig_3200);
		
		public override string ConfigFile => "Theme/ThemeVipPassConfig_3200";
		
		/// <summary>
		/// Base EndInit runs first, so Instance never points at a category whose base setup is
		/// still in progress.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
	public class ThemeVipPassConfig : ThemeConfig
	{
		/// <summary>
		/// Written only through the protected setter, which skips Initialize, so the assignments
		/// inside Initialize cannot recurse into it.
		/// </summary>
		protected int m_Loops;
		
		public override int Loops
		{
			get
			{
				this.Initialize();
				return m_Loops;
			}

			protected set
			{
				m_Loops = value;
			}
		}
		
		protected int m_No;
		
		public override int No
		{
			get
			{
				this.Initialize();
				return m_No;
			}

			protected set
			{
				m_No = value;
			}
		}
		
		protected string m_Name;
		
		public override string Name
		{
			get
			{
				this.Initialize();
				return m_Name;
			}

			protected set
			{
				m_Name = value;
			}
		}
		
		protected int m_Cond;
		
		public override int Cond
		{
			get
			{
				this.Initialize();
				return m_Cond;
			}

			protected set
			{
				m_Cond = value;
			}
		}
		
		protected string m_Product;
		
		public override string Product
		{
			get
			{
				this.Initialize();
				return m_Product;
			}

			protected set
			{
				m_Product = value;
			}
		}
		
		protected int m_Price;
		
		public override int Price
		{
			get
			{
				this.Initialize();
				return m_Price;
			}

			protected set
			{
				m_Price = value;
			}
		}
		
		protected string m_Icon;
		
		public override string Icon
		{
			get
			{
				this.Initialize();
				return m_Icon;
			}

			protected set
			{
				m_Icon = value;
			}
		}
		
		/// <summary>
		/// Bonus slots are numbered 1 to 5. Each id is paired with the count of the same number,
		/// read from the columns BonusIdN and BonusNumN.
		/// </summary>
		protected int m_BonusId1;
		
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
		
		protected int m_BonusNum1;
		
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
		
		protected int m_BonusId2;
		
		public int BonusId2
		{
			get
			{
				this.Initialize();
				return m_BonusId2;
			}

			protected set
			{
				m_BonusId2 = value;
			}
		}
		
		protected int m_BonusNum2;
		
		public int BonusNum2
		{
			get
			{
				this.Initialize();
				return m_BonusNum2;
			}

			protected set
			{
				m_BonusNum2 = value;
			}
		}
		
		protected int m_BonusId3;
		
		public int BonusId3
		{
			get
			{
				this.Initialize();
				return m_BonusId3;
			}

			protected set
			{
				m_BonusId3 = value;
			}
		}
		
		protected int m_BonusNum3;
		
		public int BonusNum3
		{
			get
			{
				this.Initialize();
				return m_BonusNum3;
			}

			protected set
			{
				m_BonusNum3 = value;
			}
		}
		
		protected int m_BonusId4;
		
		public int BonusId4
		{
			get
			{
				this.Initialize();
				return m_BonusId4;
			}

			protected set
			{
				m_BonusId4 = value;
			}
		}
		
		protected int m_BonusNum4;
		
		public int BonusNum4
		{
			get
			{
				this.Initialize();
				return m_BonusNum4;
			}

			protected set
			{
				m_BonusNum4 = value;
			}
		}
		
		protected int m_BonusId5;
		
		public int BonusId5
		{
			get
			{
				this.Initialize();
				return m_BonusId5;
			}

			protected set
			{
				m_BonusId5 = value;
			}
		}
		
		protected int m_BonusNum5;
		
		public int BonusNum5
		{
			get
			{
				this.Initialize();
				return m_BonusNum5;
			}

			protected set
			{
				m_BonusNum5 = value;
			}
		}
		
		public ThemeVipPassConfig()
		{
			// Set to true here, as in every row type in this program that has bonus columns. The
			// wheel rows have none and set it to false.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// A true flag makes the call return false and keep the loaded values. Nothing in this
			// class sets the flag, so until something else does, each getter call reads every
			// column again.
			if (m_Initialized)
				return false;
			
			Loops = this.QueryInt("Loops");
			No = this.QueryInt("No");
			Name = this.QueryString("Name");
			Cond = this.QueryInt("Cond");
			Product = this.QueryString("Product");
			Price = this.QueryInt("Price");
			Icon = this.QueryString("Icon");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			BonusId4 = this.QueryInt("BonusId4");
			BonusNum4 = this.QueryInt("BonusNum4");
			BonusId5 = this.QueryInt("BonusId5");
			BonusNum5 = this.QueryInt("BonusNum5");
			return base.Initialize();
		}
	}
}
