using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The relic hammers by relic (the row's Id): what each choice gives (Nums[i] of Items[i]).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicHammerConfigCategory : ACategory<RelicHammerConfig>
	{
		public static RelicHammerConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RelicHammerConfig : IConfig
	{
		protected int[] m_Items;
		protected int[] m_Nums;

		public int[] Items { get { Initialize(); return m_Items; } protected set { m_Items = value; } }
		public int[] Nums { get { Initialize(); return m_Nums; } protected set { m_Nums = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Items = QueryIntArrayS("Items");
			Nums = QueryIntArrayS("Nums");
			return base.Initialize();
		}
	}
}
