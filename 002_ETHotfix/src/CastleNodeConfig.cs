using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The nodes of a castle model, keyed by model * 1000 + slot: where the slot's part sits
	/// (Place, Offset) and its floor, column and draw order.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleNodeConfigCategory : ACategory<CastleNodeConfig>
	{
		public static CastleNodeConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleNodeConfig : IConfig
	{
		protected string m_Place;
		protected Fix3 m_Offset;
		protected int m_Floor;
		protected int m_Column;
		protected int m_Order;

		public string Place { get { Initialize(); return m_Place; } protected set { m_Place = value; } }
		public Fix3 Offset { get { Initialize(); return m_Offset; } protected set { m_Offset = value; } }
		public int Floor { get { Initialize(); return m_Floor; } protected set { m_Floor = value; } }
		public int Column { get { Initialize(); return m_Column; } protected set { m_Column = value; } }
		public int Order { get { Initialize(); return m_Order; } protected set { m_Order = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Place = QueryString("Place");
			Offset = DB.QueryFix3("Offset");
			Floor = QueryInt("Floor");
			Column = QueryInt("Column");
			Order = QueryInt("Order");
			return base.Initialize();
		}
	}
}
