using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The awaken steps of a unit (the row's Id is the step, from 1): the items it costs (ItemN,
	/// ItemValueN; an item of 0 is none) and the copies of the hero it needs, of quality HeroQuality.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitAwakenConfigCategory : ACategory<UnitAwakenConfig>
	{
		public static UnitAwakenConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The stones (item 1263) rolling back a unit at this awaken step costs: the step row's
		/// BackStone column (the column name is guessed), 0 for none.
		/// </summary>
		public int GetBackStone(int awaken)
		{
			return Get(awaken)?.BackStone ?? 0;
		}
	}

	public class UnitAwakenConfig : IConfig
	{
		protected int m_Item1;
		protected int m_ItemValue1;
		protected int m_Item2;
		protected int m_ItemValue2;
		protected int m_Item3;
		protected int m_ItemValue3;
		protected int m_Item4;
		protected int m_ItemValue4;
		protected int m_NeedHero;
		protected int m_HeroQuality;
		protected int m_Quality;
		protected int m_BackStone;

		public int Item1 { get { Initialize(); return m_Item1; } protected set { m_Item1 = value; } }
		public int ItemValue1 { get { Initialize(); return m_ItemValue1; } protected set { m_ItemValue1 = value; } }
		public int Item2 { get { Initialize(); return m_Item2; } protected set { m_Item2 = value; } }
		public int ItemValue2 { get { Initialize(); return m_ItemValue2; } protected set { m_ItemValue2 = value; } }
		public int Item3 { get { Initialize(); return m_Item3; } protected set { m_Item3 = value; } }
		public int ItemValue3 { get { Initialize(); return m_ItemValue3; } protected set { m_ItemValue3 = value; } }
		public int Item4 { get { Initialize(); return m_Item4; } protected set { m_Item4 = value; } }
		public int ItemValue4 { get { Initialize(); return m_ItemValue4; } protected set { m_ItemValue4 = value; } }
		// 需要的同名英雄数量
		public int NeedHero { get { Initialize(); return m_NeedHero; } protected set { m_NeedHero = value; } }
		public int HeroQuality { get { Initialize(); return m_HeroQuality; } protected set { m_HeroQuality = value; } }
		// 觉醒需要的英雄品质; 回退消耗的觉醒石 (列名为推测)
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int BackStone { get { Initialize(); return m_BackStone; } protected set { m_BackStone = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Item1 = QueryInt("Item1");
			ItemValue1 = QueryInt("ItemValue1");
			Item2 = QueryInt("Item2");
			ItemValue2 = QueryInt("ItemValue2");
			Item3 = QueryInt("Item3");
			ItemValue3 = QueryInt("ItemValue3");
			Item4 = QueryInt("Item4");
			ItemValue4 = QueryInt("ItemValue4");
			NeedHero = QueryInt("NeedHero");
			HeroQuality = QueryInt("HeroQuality");
			Quality = QueryInt("Quality");
			BackStone = QueryInt("BackStone");
			return base.Initialize();
		}
	}
}
