using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One team tag row; a hidden (Disable) tag is not offered for new use.
	/// </summary>
	public class TeamTagConfig : IConfig
	{
		protected bool m_Disable;

		// 隐藏的标签（列名为推测）
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }

		/// <summary>
		/// Whether the player may put the tag on a preset: every tag that isn't hidden.
		/// </summary>
		public bool IsUnlocked(Player player)
		{
			return !Disable;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}
	}
}
