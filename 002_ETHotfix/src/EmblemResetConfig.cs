using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The emblem reset by the emblem's quality (the row's Id): what one reset costs (Gold, and
	/// Amount of Item) and the rare value (Epic) picking a skill takes.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EmblemResetConfigCategory : ACategory<EmblemResetConfig>
	{
		public static EmblemResetConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EmblemResetConfig : IConfig
	{
		protected int m_Gold;
		protected int m_Item;
		protected int m_Amount;
		protected int m_Epic;

		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }
		public int Epic { get { Initialize(); return m_Epic; } protected set { m_Epic = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Gold = QueryInt("Gold");
			Item = QueryInt("Item");
			Amount = QueryInt("Amount");
			Epic = QueryInt("Epic");
			return base.Initialize();
		}
	}
}
