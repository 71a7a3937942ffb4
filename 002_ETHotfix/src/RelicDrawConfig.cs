/*
 * Loads the relic draw result rows and publishes the loaded category as the static Instance; each
 * row reads its weight, item and amount from its columns the first time any of them is asked for.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The relic draw results (the row's Id; row 1 is the guarantee): their weight, item and amount.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicDrawConfigCategory : ACategory<RelicDrawConfig>
	{
		public static RelicDrawConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RelicDrawConfig : IConfig
	{
		protected int m_SubWeight;
		protected int m_Item;
		protected int m_Amount;

		public int SubWeight { get { Initialize(); return m_SubWeight; } protected set { m_SubWeight = value; } }
		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }

		public override bool Initialize()
		{
			// Every getter calls Initialize, so this guard keeps the columns from being read
			// twice; a repeat call returns false.
			if (m_Initialized)
				return false;
			SubWeight = QueryInt("SubWeight");
			Item = QueryInt("Item");
			Amount = QueryInt("Amount");
			return base.Initialize();
		}
	}
}
