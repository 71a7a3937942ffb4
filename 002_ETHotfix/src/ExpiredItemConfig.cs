using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// What an expired mail item turns into, by the item's class id (the row's Id): ItemNum of
	/// ItemId for each one.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ExpiredItemConfigCategory : ACategory<ExpiredItemConfig>
	{
		public static ExpiredItemConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ExpiredItemConfig : IConfig
	{
		protected int m_ItemId;
		protected int m_ItemNum;

		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }
		public int ItemNum { get { Initialize(); return m_ItemNum; } protected set { m_ItemNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ItemId = QueryInt("ItemId");
			ItemNum = QueryInt("ItemNum");
			return base.Initialize();
		}
	}
}
