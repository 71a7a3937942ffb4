using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The second charge buff, one row per battle type (the row's Id): the role level it needs, the
	/// daily charge that buys one use (Value), the most uses kept (Upper), the slot of the uses in
	/// the packed counter (No), and the buff, Init + uses * Grow.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ChargeBuff2ConfigCategory : ACategory<ChargeBuff2Config>
	{
		public static ChargeBuff2ConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ChargeBuff2Config : IConfig
	{
		protected int m_Level;
		protected int m_Value;
		protected int m_Upper;
		protected int m_No;
		protected Fix64 m_Init;
		protected Fix64 m_Grow;

		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public int Upper { get { Initialize(); return m_Upper; } protected set { m_Upper = value; } }
		public int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public Fix64 Init { get { Initialize(); return m_Init; } protected set { m_Init = value; } }
		public Fix64 Grow { get { Initialize(); return m_Grow; } protected set { m_Grow = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Level = QueryInt("Level");
			Value = QueryInt("Value");
			Upper = QueryInt("Upper");
			No = QueryInt("No");
			Init = QueryFix64("Init");
			Grow = QueryFix64("Grow");
			return base.Initialize();
		}
	}
}
