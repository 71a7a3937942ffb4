/*
 * Holds one shop entry for the JP table, with its columns read lazily. Each getter calls
 * Initialize first; the first run copies every column into its field through the matching Query
 * helper, then hands off to EmallConfig.Initialize. The override properties are the ones shared
 * through EmallConfig. JPY and the five BonusIdN/BonusNumN pairs are added here and need an
 * EmallJPConfig reference. The constructor sets m_HasBonus to true before any load can happen.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class EmallJPConfig: EmallConfig
	{
		protected string m_ProductId;

		protected bool m_IsVoucher;

		protected bool m_Disable;

		protected int m_Type;

		protected int m_Limit;

		/// <summary>
		/// This field keeps the array produced by QueryIntArrayS. The WeekDays getter returns this
		/// same reference, so a caller that writes into it changes the cached entry for every later
		/// reader.
		/// </summary>
		protected int[] m_WeekDays;

		protected int m_Require;

		protected int m_Theme;

		protected int m_Price;

		protected int m_Voucher;

		/// <summary>
		/// This value is filled from the JPY column. Unlike Price and Voucher, it is not an
		/// EmallConfig member.
		/// </summary>
		protected int m_JPY;

		protected string m_Name;

		protected string m_Title;

		protected string m_Content;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		protected int m_BonusId4;

		protected int m_BonusNum4;

		protected int m_BonusId5;

		protected int m_BonusNum5;

		public override string ProductId
		{
			get { Initialize(); return m_ProductId; }
			protected set { m_ProductId = value; }
		}

		public override bool IsVoucher
		{
			get { Initialize(); return m_IsVoucher; }
			protected set { m_IsVoucher = value; }
		}

		public override bool Disable
		{
			get { Initialize(); return m_Disable; }
			protected set { m_Disable = value; }
		}

		public override int Type
		{
			get { Initialize(); return m_Type; }
			protected set { m_Type = value; }
		}

		public override int Limit
		{
			get { Initialize(); return m_Limit; }
			protected set { m_Limit = value; }
		}

		public override int[] WeekDays
		{
			get { Initialize(); return m_WeekDays; }
			protected set { m_WeekDays = value; }
		}

		public override int Require
		{
			get { Initialize(); return m_Require; }
			protected set { m_Require = value; }
		}

		public override int Theme
		{
			get { Initialize(); return m_Theme; }
			protected set { m_Theme = value; }
		}

		public override int Price
		{
			get { Initialize(); return m_Price; }
			protected set { m_Price = value; }
		}

		public override int Voucher
		{
			get { Initialize(); return m_Voucher; }
			protected set { m_Voucher = value; }
		}

		public int JPY
		{
			get { Initialize(); return m_JPY; }
			protected set { m_JPY = value; }
		}

		public override string Name
		{
			get { Initialize(); return m_Name; }
			protected set { m_Name = value; }
		}

		public override string Title
		{
			get { Initialize(); return m_Title; }
			protected set { m_Title = value; }
		}

		public override string Content
		{
			get { Initialize(); return m_Content; }
			protected set { m_Content = value; }
		}

		public int BonusId1
		{
			get { Initialize(); return m_BonusId1; }
			protected set { m_BonusId1 = value; }
		}

		public int BonusNum1
		{
			get { Initialize(); return m_BonusNum1; }
			protected set { m_BonusNum1 = value; }
		}

		public int BonusId2
		{
			get { Initialize(); return m_BonusId2; }
			protected set { m_BonusId2 = value; }
		}

		public int BonusNum2
		{
			get { Initialize(); return m_BonusNum2; }
			protected set { m_BonusNum2 = value; }
		}

		public int BonusId3
		{
			get { Initialize(); return m_BonusId3; }
			protected set { m_BonusId3 = value; }
		}

		public int BonusNum3
		{
			get { Initialize(); return m_BonusNum3; }
			protected set { m_BonusNum3 = value; }
		}

		public int BonusId4
		{
			get { Initialize(); return m_BonusId4; }
			protected set { m_BonusId4 = value; }
		}

		public int BonusNum4
		{
			get { Initialize(); return m_BonusNum4; }
			protected set { m_BonusNum4 = value; }
		}

		public int BonusId5
		{
			get { Initialize(); return m_BonusId5; }
			protected set { m_BonusId5 = value; }
		}

		public int BonusNum5
		{
			get { Initialize(); return m_BonusNum5; }
			protected set { m_BonusNum5 = value; }
		}

		public EmallJPConfig()
		{
			// The flag is set before any getter can trigger Initialize.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// An entry that is already loaded returns false here and keeps its current field
			// values.
			if (m_Initialized)
			{
				return false;
			}
			// Each string key names a column and is spelled the same as the property it fills, so
			// renaming a column means changing its key here too.
			ProductId = QueryString("ProductId");
			IsVoucher = QueryBoolean("IsVoucher");
			Disable = QueryBoolean("Disable");
			Type = QueryInt("Type");
			Limit = QueryInt("Limit");
			// WeekDays is the only array column, so it uses QueryIntArrayS instead of QueryInt.
			WeekDays = QueryIntArrayS("WeekDays");
			Require = QueryInt("Require");
			Theme = QueryInt("Theme");
			Price = QueryInt("Price");
			Voucher = QueryInt("Voucher");
			JPY = QueryInt("JPY");
			Name = QueryString("Name");
			Title = QueryString("Title");
			Content = QueryString("Content");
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

			// The base initialisation runs only after all fields are assigned, and its return
			// value is passed through.
			return base.Initialize();
		}
	}
}
