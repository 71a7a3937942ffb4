/*
 * Holds one row of a wheel-gift theme table. Eight of its columns override ThemeConfig members,
 * and it adds four id/count bonus pairs of its own. Nothing is read when the object is built. The
 * first getter call runs Initialize, which reads every column by name through the inherited
 * QueryInt and QueryString helpers and stores it in a protected field. After that, getters only
 * return the stored values.
 */
namespace ETHotfix
{
	public class ThemeWheelGiftConfig : ThemeConfig
	{
		protected int m_Loops;

		protected int m_No;

		protected string m_Name;

		protected int m_Reset;

		protected int m_Cond;

		protected string m_Product;

		protected int m_Price;

		protected string m_Icon;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		protected int m_BonusId4;

		protected int m_BonusNum4;

		/// <summary>
		/// Every getter here calls Initialize before returning its field, so reading any one
		/// property loads the whole row. The protected setters write the field directly and must
		/// stay free of Initialize calls, because Initialize assigns through them and would
		/// otherwise call back into itself.
		/// </summary>
		public override int Loops
		{ get { Initialize(); return m_Loops; } protected set { this.m_Loops = value;} }

		public override int No
		{ get { Initialize(); return m_No; } protected set { this.m_No = value;} }

		public override string Name
		{ get { Initialize(); return m_Name; } protected set { this.m_Name = value;} }

		public override int Reset
		{ get { Initialize(); return m_Reset; } protected set { this.m_Reset = value;} }

		public override int Cond
		{ get { Initialize(); return m_Cond; } protected set { this.m_Cond = value;} }

		public override string Product
		{ get { Initialize(); return m_Product; } protected set { this.m_Product = value;} }

		public override int Price
		{ get { Initialize(); return m_Price; } protected set { this.m_Price = value;} }

		public override string Icon
		{ get { Initialize(); return m_Icon; } protected set { this.m_Icon = value;} }

		/// <summary>
		/// The bonus slot properties are new members, not overrides, so code holding only a
		/// ThemeConfig reference cannot reach them without casting to this type.
		/// </summary>
		public int BonusId1
		{ get { Initialize(); return m_BonusId1; } protected set { this.m_BonusId1 = value;} }

		public int BonusNum1
		{ get { Initialize(); return m_BonusNum1; } protected set { this.m_BonusNum1 = value;} }

		public int BonusId2
		{ get { Initialize(); return m_BonusId2; } protected set { this.m_BonusId2 = value;} }

		public int BonusNum2
		{ get { Initialize(); return m_BonusNum2; } protected set { this.m_BonusNum2 = value;} }

		public int BonusId3
		{ get { Initialize(); return m_BonusId3; } protected set { this.m_BonusId3 = value;} }

		public int BonusNum3
		{ get { Initialize(); return m_BonusNum3; } protected set { this.m_BonusNum3 = value;} }

		public int BonusId4
		{ get { Initialize(); return m_BonusId4; } protected set { this.m_BonusId4 = value;} }

		public int BonusNum4
		{ get { Initialize(); return m_BonusNum4; } protected set { this.m_BonusNum4 = value;} }

		public ThemeWheelGiftConfig()
		{
			// Set in the constructor so that the inherited flag already reads true before any
			// column is loaded.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is true, this returns false at once and skips all sixteen
			// queries. Before that, the fields are filled and the result is whatever
			// base.Initialize reports.
			if (m_Initialized) return false;
			this.Loops = this.QueryInt("Loops");
			this.No = this.QueryInt("No");
			this.Name = this.QueryString("Name");
			this.Reset = this.QueryInt("Reset");
			this.Cond = this.QueryInt("Cond");
			this.Product = this.QueryString("Product");
			this.Price = this.QueryInt("Price");
			this.Icon = this.QueryString("Icon");
			this.BonusId1 = this.QueryInt("BonusId1");
			this.BonusNum1 = this.QueryInt("BonusNum1");
			this.BonusId2 = this.QueryInt("BonusId2");
			this.BonusNum2 = this.QueryInt("BonusNum2");
			this.BonusId3 = this.QueryInt("BonusId3");
			this.BonusNum3 = this.QueryInt("BonusNum3");
			this.BonusId4 = this.QueryInt("BonusId4");
			this.BonusNum4 = this.QueryInt("BonusNum4");

			return base.Initialize();
		}
	}
}
