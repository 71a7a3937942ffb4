using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The collect value bonuses (the row's Id): the collect value that opens one (Cond) and the
	/// attribute it gives (Attr, Value).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectValueAttrConfigCategory : ACategory<CollectValueAttrConfig>
	{
		public static CollectValueAttrConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CollectValueAttrConfig : IConfig
	{
		protected int m_Cond;
		protected string m_Attr;
		protected Fix64 m_Value;

		public int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64 Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Cond = QueryInt("Cond");
			Attr = QueryString("Attr");
			Value = QueryFix64("Value");
			return base.Initialize();
		}
	}
}
