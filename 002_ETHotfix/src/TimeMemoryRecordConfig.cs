/*
 * Loads rows from "Theme/TimeMemoryRecordConfig"; the category is stored in the public static
 * Instance once EndInit runs. Each TimeMemoryRecordConfig row fills its 23 fields on its first
 * getter access. Besides Loops and No, a row carries an order, text, background and effect keys, a
 * string array of stat types, a Fix64 speed, a text box size and position, a font size and five
 * bonus id/count pairs. The protected setters bypass Initialize, which lets Initialize assign
 * without recursing.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class TimeMemoryRecordConfigCategory : ThemeConfigCategory
    {

        /// <summary>
        /// This field is public and writable. It is null until EndInit runs, and it is replaced if
        /// EndInit runs again on another instance.
        /// </summary>
        public static TimeMemoryRecordConfigCategory Instance;

        public override Type ConfigType
        {
            get
            {
                return typeof(TimeMemoryRecordConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Theme/TimeMemoryRecordConfig";
            }
        }

        public override void EndInit()
        {
            // Publishing only after base.EndInit returns means Instance stays unset if that call
            // throws.
            base.EndInit();
            TimeMemoryRecordConfigCategory.Instance = this;
        }
    }

    public class TimeMemoryRecordConfig : ThemeConfig
	{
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
		
		protected int m_Order;
		public int Order
		{
			get
			{
				this.Initialize();
				return m_Order;
			}
			protected set
			{
				m_Order = value;
			}
		}
		
		protected string m_TextKey;
		public string TextKey
		{
			get
			{
				this.Initialize();
				return m_TextKey;
			}
			protected set
			{
				m_TextKey = value;
			}
		}
		
		protected string m_Bg;
		public string Bg
		{
			get
			{
				this.Initialize();
				return m_Bg;
			}
			protected set
			{
				m_Bg = value;
			}
		}
		
		/// <summary>
		/// The getter hands back the stored array itself, not a copy, so changing an element
		/// changes the row for every later reader.
		/// </summary>
		protected string[] m_StatTypes;
		public string[] StatTypes
		{
			get
			{
				this.Initialize();
				return m_StatTypes;
			}
			protected set
			{
				m_StatTypes = value;
			}
		}
		
		protected string m_EffectKey;
		public string EffectKey
		{
			get
			{
				this.Initialize();
				return m_EffectKey;
			}
			protected set
			{
				m_EffectKey = value;
			}
		}
		
		/// <summary>
		/// Speed is read with QueryFix64 rather than as a float or int, so it keeps the Fix64 type
		/// end to end.
		/// </summary>
		protected Fix64 m_Speed;
		public Fix64 Speed
		{
			get
			{
				this.Initialize();
				return m_Speed;
			}
			protected set
			{
				m_Speed = value;
			}
		}
		
		/// <summary>
		/// TextW, TextH, TextX and TextY are independent integer columns; nothing here relates them
		/// to each other or to FontSize.
		/// </summary>
		protected int m_TextW;
		public int TextW
		{
			get
			{
				this.Initialize();
				return m_TextW;
			}
			protected set
			{
				m_TextW = value;
			}
		}
		
		protected int m_TextH;
		public int TextH
		{
			get
			{
				this.Initialize();
				return m_TextH;
			}
			protected set
			{
				m_TextH = value;
			}
		}
		
		protected int m_TextX;
		public int TextX
		{
			get
			{
				this.Initialize();
				return m_TextX;
			}
			protected set
			{
				m_TextX = value;
			}
		}
		
		protected int m_TextY;
		public int TextY
		{
			get
			{
				this.Initialize();
				return m_TextY;
			}
			protected set
			{
				m_TextY = value;
			}
		}
		
		protected int m_FontSize;
		public int FontSize
		{
			get
			{
				this.Initialize();
				return m_FontSize;
			}
			protected set
			{
				m_FontSize = value;
			}
		}
		
		/// <summary>
		/// The bonus columns match by index: BonusIdN goes with BonusNumN for N from 1 to 5.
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
		
		public TimeMemoryRecordConfig()
		{
			// The m_HasBonus flag is fixed to true for this type, not read from the row.
			m_HasBonus = true;
		}
		
		/// <summary>
		/// Once m_Initialized is set, this returns false without querying. Otherwise it runs 23
		/// queries in column order and returns base.Initialize's result. That base call also
		/// decides whether later calls skip the work, since this method never sets the flag.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Loops = base.QueryInt("Loops");
			this.No = base.QueryInt("No");
			this.Order = base.QueryInt("Order");
			this.TextKey = base.QueryString("TextKey");
			this.Bg = base.QueryString("Bg");
			// StatTypes is the only array column; it goes through QueryStringArrayS, while the
			// other columns use single-value helpers.
			this.StatTypes = base.QueryStringArrayS("StatTypes");
			this.EffectKey = base.QueryString("EffectKey");
			this.Speed = base.QueryFix64("Speed");
			this.TextW = base.QueryInt("TextW");
			this.TextH = base.QueryInt("TextH");
			this.TextX = base.QueryInt("TextX");
			this.TextY = base.QueryInt("TextY");
			this.FontSize = base.QueryInt("FontSize");
			this.BonusId1 = base.QueryInt("BonusId1");
			this.BonusNum1 = base.QueryInt("BonusNum1");
			this.BonusId2 = base.QueryInt("BonusId2");
			this.BonusNum2 = base.QueryInt("BonusNum2");
			this.BonusId3 = base.QueryInt("BonusId3");
			this.BonusNum3 = base.QueryInt("BonusNum3");
			this.BonusId4 = base.QueryInt("BonusId4");
			this.BonusNum4 = base.QueryInt("BonusNum4");
			this.BonusId5 = base.QueryInt("BonusId5");
			this.BonusNum5 = base.QueryInt("BonusNum5");
			return base.Initialize();
		}
	}
}
