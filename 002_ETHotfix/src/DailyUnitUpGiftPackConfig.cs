using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 英雄升级升阶每日礼包: the daily gift packs of a kind (Type), each bought up to BuyCount times a day for
	/// CostCount diamonds, giving the row's bonus.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DailyUnitUpGiftPackConfigCategory : ACategory<DailyUnitUpGiftPackConfig>
	{
		public static DailyUnitUpGiftPackConfigCategory Instance;

		/// <summary>
		/// The pack of the kind the player may buy now: the first by Id not yet bought out today (a guess), or null.
		/// </summary>
		public DailyUnitUpGiftPackConfig GetNewCongfig(int type, Player player)
		{
			DailyUnitUpGiftPackConfig found = null;
			foreach (DailyUnitUpGiftPackConfig config in dict.Values)
			{
				if (config.Type == type && player.Daily.GetDailyUnitUpFlag(config.Id) < config.BuyCount && (found == null || config.Id < found.Id))
				{
					found = config;
				}
			}
			return found;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyUnitUpGiftPackConfig : IConfig
	{
		protected int m_Type;
		protected int m_BuyCount;
		protected int m_CostCount;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int BuyCount { get { Initialize(); return m_BuyCount; } protected set { m_BuyCount = value; } }
		public int CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			BuyCount = QueryInt("BuyCount");
			CostCount = QueryInt("CostCount");
			return base.Initialize();
		}
	}
}
