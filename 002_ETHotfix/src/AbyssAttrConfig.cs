using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The abyss attributes on offer (the row's Id; the enemy side's rows sit 100 above): the
	/// attribute (Key, Value for each pick), its draw weight and whether it is one of the all-team ones
	/// (IsAll).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class AbyssAttrConfigCategory : ACategory<AbyssAttrConfig>
	{
		public static AbyssAttrConfigCategory Instance;

		/// <summary>
		/// The rows in table order.
		/// </summary>
		public new AbyssAttrConfig[] GetAll()
		{
			AbyssAttrConfig[] configs = new AbyssAttrConfig[dict.Count];
			dict.Values.CopyTo(configs, 0);
			return configs;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class AbyssAttrConfig : IConfig
	{
		protected string m_Key;
		protected Fix64 m_Value;
		protected int m_Weight;
		protected bool m_IsAll;

		public string Key { get { Initialize(); return m_Key; } protected set { m_Key = value; } }
		public Fix64 Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }
		public bool IsAll { get { Initialize(); return m_IsAll; } protected set { m_IsAll = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Key = QueryString("Key");
			Value = QueryFix64("Value");
			Weight = QueryInt("Weight");
			IsAll = QueryBoolean("IsAll");
			return base.Initialize();
		}
	}
}
