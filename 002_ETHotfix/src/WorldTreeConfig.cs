/*
 * Config rows for the world tree, loaded by the ETModel config system; the category publishes
 * itself as the static Instance once loading ends. Each row parses its columns lazily: every
 * property getter calls Initialize first, so the first read of any property fills all thirteen
 * backing fields at once, and later reads return the stored values.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The world tree by level (the row's Id): the coins (item 1166) reaching it costs and the
	/// attributes it gives (Attr1/Value1 to Attr6/Value6; an empty Attr is skipped).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class WorldTreeConfigCategory : ACategory<WorldTreeConfig>
	{
		/// <summary>
		/// Set only in EndInit, so it stays null until the category has finished loading.
		/// </summary>
		public static WorldTreeConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class WorldTreeConfig : IConfig
	{
		protected int m_Cost;
		protected string m_Attr1;
		protected Fix64 m_Value1;
		protected string m_Attr2;
		protected Fix64 m_Value2;
		protected string m_Attr3;
		protected Fix64 m_Value3;
		protected string m_Attr4;
		protected Fix64 m_Value4;
		protected string m_Attr5;
		protected Fix64 m_Value5;
		protected string m_Attr6;
		protected Fix64 m_Value6;

		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }
		public string Attr1 { get { Initialize(); return m_Attr1; } protected set { m_Attr1 = value; } }
		public Fix64 Value1 { get { Initialize(); return m_Value1; } protected set { m_Value1 = value; } }
		public string Attr2 { get { Initialize(); return m_Attr2; } protected set { m_Attr2 = value; } }
		public Fix64 Value2 { get { Initialize(); return m_Value2; } protected set { m_Value2 = value; } }
		public string Attr3 { get { Initialize(); return m_Attr3; } protected set { m_Attr3 = value; } }
		public Fix64 Value3 { get { Initialize(); return m_Value3; } protected set { m_Value3 = value; } }
		public string Attr4 { get { Initialize(); return m_Attr4; } protected set { m_Attr4 = value; } }
		public Fix64 Value4 { get { Initialize(); return m_Value4; } protected set { m_Value4 = value; } }
		public string Attr5 { get { Initialize(); return m_Attr5; } protected set { m_Attr5 = value; } }
		public Fix64 Value5 { get { Initialize(); return m_Value5; } protected set { m_Value5 = value; } }
		public string Attr6 { get { Initialize(); return m_Attr6; } protected set { m_Attr6 = value; } }
		public Fix64 Value6 { get { Initialize(); return m_Value6; } protected set { m_Value6 = value; } }

		/// <summary>
		/// Returns false once parsed, so repeated getter calls cost only this check; the protected
		/// setters below write the backing fields directly and never call back into Initialize.
		/// base.Initialize runs only after every column is read, and its result is returned.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Cost = QueryInt("Cost");
			// All six Attr and Value pairs are read even when an Attr column is empty, so an
			// unused pair still holds whatever QueryString and QueryFix64 give for a blank cell.
			Attr1 = QueryString("Attr1");
			Value1 = QueryFix64("Value1");
			Attr2 = QueryString("Attr2");
			Value2 = QueryFix64("Value2");
			Attr3 = QueryString("Attr3");
			Value3 = QueryFix64("Value3");
			Attr4 = QueryString("Attr4");
			Value4 = QueryFix64("Value4");
			Attr5 = QueryString("Attr5");
			Value5 = QueryFix64("Value5");
			Attr6 = QueryString("Attr6");
			Value6 = QueryFix64("Value6");
			return base.Initialize();
		}
	}
}
