using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One system mail row: its title, content and rewards (BonusIdn/BonusNumn), sent to a role
	/// when it reaches UnlockValue of UnlockType.
	/// </summary>
	public class MailConfig : IConfig
	{
		protected string m_Title;
		protected string m_Content;
		protected int m_UnlockType;
		protected int m_UnlockValue;

		public string Title { get { Initialize(); return m_Title; } protected set { m_Title = value; } }
		public string Content { get { Initialize(); return m_Content; } protected set { m_Content = value; } }
		public int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
		public int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }

		public MailConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// The mail as data, its rewards attached.
		/// </summary>
		public DData Export()
		{
			return Mail.Personal.Create(Title, Content).SetAttach(GetBonusInfos(), $"邮件配置{Id}").Export();
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Title = QueryString("Title");
			Content = QueryString("Content");
			UnlockType = QueryInt("UnlockType");
			UnlockValue = QueryInt("UnlockValue");
			return base.Initialize();
		}
	}
}
