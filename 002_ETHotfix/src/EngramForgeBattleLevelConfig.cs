using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engram forge battle core by level (the row's Id): the attributes it gives (BaseAttr: Hp,
	/// Atk, Defend), what reaching it costs (Item1 of item 1465, and gold, or Item2 diamonds on an
	/// isStar row) and the items (1467) it adds.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeBattleLevelConfigCategory : ACategory<EngramForgeBattleLevelConfig>
	{
		public static EngramForgeBattleLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngramForgeBattleLevelConfig : IConfig
	{
		protected Fix64[] m_BaseAttr;
		protected int m_Item1;
		protected int m_Item2;
		protected int m_Gold;
		protected bool m_isStar;
		protected int m_AddItem;

		// 英雄生命、攻击、防御
		public Fix64[] BaseAttr { get { Initialize(); return m_BaseAttr; } protected set { m_BaseAttr = value; } }
		public int Item1 { get { Initialize(); return m_Item1; } protected set { m_Item1 = value; } }
		public int Item2 { get { Initialize(); return m_Item2; } protected set { m_Item2 = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public bool isStar { get { Initialize(); return m_isStar; } protected set { m_isStar = value; } }
		public int AddItem { get { Initialize(); return m_AddItem; } protected set { m_AddItem = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BaseAttr = QueryFix64ArrayS("BaseAttr");
			Item1 = QueryInt("Item1");
			Item2 = QueryInt("Item2");
			Gold = QueryInt("Gold");
			isStar = QueryBoolean("isStar");
			AddItem = QueryInt("AddItem");
			return base.Initialize();
		}
	}
}
