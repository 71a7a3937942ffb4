using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The red packets by packet id (the row's Id): how many may open one (GetCount) and the amount
	/// lists a packet draws from, by its random id (RandomCount: "id" -> amounts).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RedPacketConfigCategory : ACategory<RedPacketConfig>
	{
		public static RedPacketConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RedPacketConfig : IConfig
	{
		protected int m_GetCount;
		protected DData m_RandomCount;
		protected int m_ItemId;

		public int GetCount { get { Initialize(); return m_GetCount; } protected set { m_GetCount = value; } }
		public DData RandomCount { get { Initialize(); return m_RandomCount; } protected set { m_RandomCount = value; } }
		/// <summary>The item a packet's shares are paid in (column name guessed from the callers).</summary>
		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			GetCount = QueryInt("GetCount");
			RandomCount = QueryDataS("RandomCount");
			ItemId = QueryInt("ItemId");
			return base.Initialize();
		}
	}
}
