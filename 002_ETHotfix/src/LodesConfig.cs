using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The lodes: how many receipts of a lode are free and how many paid, before the role's own
	/// additions.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LodesConfigCategory : ACategory<LodesConfig>
	{
		public static LodesConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LodesConfig : IConfig
	{
		protected int m_Free;
		protected int m_Pay;
		protected long m_Power;
		protected int m_Cost;

		public int Free { get { Initialize(); return m_Free; } protected set { m_Free = value; } }
		public int Pay { get { Initialize(); return m_Pay; } protected set { m_Pay = value; } }
		// 开启矿洞所需的最高战力（列名为推测：RoleExtension 按实力检查可用矿洞）
		public long Power { get { Initialize(); return m_Power; } protected set { m_Power = value; } }
		// 付费领取一次的钻石（列名为推测）
		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Free = QueryInt("Free");
			Pay = QueryInt("Pay");
			Power = QueryLong("Power");
			Cost = QueryInt("Cost");
			return base.Initialize();
		}
	}
}
