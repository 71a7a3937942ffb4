using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The secret map achievements (the row's Id): the chapter's finish value that reaches one and its
	/// rewards (item id, count, ...).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SecretMapArchieveConfigCategory : ACategory<SecretMapArchieveConfig>
	{
		public static SecretMapArchieveConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class SecretMapArchieveConfig : IConfig
	{
		protected int m_Chapter;
		protected int m_FinishValue;
		protected int[] m_Rewards;

		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public int FinishValue { get { Initialize(); return m_FinishValue; } protected set { m_FinishValue = value; } }
		// 道具id,数量,...
		public int[] Rewards { get { Initialize(); return m_Rewards; } protected set { m_Rewards = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Chapter = QueryInt("Chapter");
			FinishValue = QueryInt("FinishValue");
			Rewards = QueryIntArrayS("Rewards");
			return base.Initialize();
		}
	}
}
