using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engram forge item's star-up by star (the row's Id) and, from row 5 on, its awaken steps:
	/// the same items a star-up takes, and the red and orange items an awaken takes.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeItemUpConfigCategory : ACategory<EngramForgeItemUpConfig>
	{
		public static EngramForgeItemUpConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngramForgeItemUpConfig : IConfig
	{
		protected int m_SameItem;
		protected int m_AwakenItem1;
		protected int m_AwakenItem2;

		public int SameItem { get { Initialize(); return m_SameItem; } protected set { m_SameItem = value; } }
		public int AwakenItem1 { get { Initialize(); return m_AwakenItem1; } protected set { m_AwakenItem1 = value; } }
		public int AwakenItem2 { get { Initialize(); return m_AwakenItem2; } protected set { m_AwakenItem2 = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			SameItem = QueryInt("SameItem");
			AwakenItem1 = QueryInt("AwakenItem1");
			AwakenItem2 = QueryInt("AwakenItem2");
			return base.Initialize();
		}
	}
}
