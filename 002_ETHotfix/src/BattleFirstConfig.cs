using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Who moves first in a battle: in table order, the power thresholds (Power, in units of 10000)
	/// and the power gap (Percent) within which a coin flip decides.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class BattleFirstConfigCategory : ACategory<BattleFirstConfig>
	{
		public static BattleFirstConfigCategory Instance;

		/// <summary>
		/// The rows in table order.
		/// </summary>
		public new BattleFirstConfig[] GetAll()
		{
			BattleFirstConfig[] configs = new BattleFirstConfig[dict.Count];
			dict.Values.CopyTo(configs, 0);
			return configs;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class BattleFirstConfig : IConfig
	{
		protected int m_Power;
		protected Fix64 m_Percent;

		// 万
		public int Power { get { Initialize(); return m_Power; } protected set { m_Power = value; } }
		public Fix64 Percent { get { Initialize(); return m_Percent; } protected set { m_Percent = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Power = QueryInt("Power");
			Percent = QueryFix64("Percent");
			return base.Initialize();
		}
	}
}
