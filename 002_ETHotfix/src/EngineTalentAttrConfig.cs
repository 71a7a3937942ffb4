using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The fortress engine talents: the player level (Cond) a talent needs to be activated.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngineTalentAttrConfigCategory : ACategory<EngineTalentAttrConfig>
	{
		public static EngineTalentAttrConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngineTalentAttrConfig : IConfig
	{
		protected int m_Cond;

		// 解锁等级（列名为推测）
		public int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Cond = QueryInt("Cond");
			return base.Initialize();
		}
	}
}
