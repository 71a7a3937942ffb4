using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The emblem refine costs by the level refined to (Id): the item and amount it takes.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EmblemRefineConfigCategory : ACategory<EmblemRefineConfig>
	{
		public static EmblemRefineConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EmblemRefineConfig : IConfig
	{
		protected int m_Item;
		protected int m_Amount;

		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Item = QueryInt("Item");
			Amount = QueryInt("Amount");
			return base.Initialize();
		}
	}
}
