using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The equip compose by the equip item id (the row's Id): the equip it is made of (three of
	/// Item) and the gold one compose costs.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EquipComposeConfigCategory : ACategory<EquipComposeConfig>
	{
		public static EquipComposeConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EquipComposeConfig : IConfig
	{
		protected int m_Item;
		protected int m_Gold;

		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Item = QueryInt("Item");
			Gold = QueryInt("Gold");
			return base.Initialize();
		}
	}
}
