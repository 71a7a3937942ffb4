using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The heroes a player may wish for in a wish draw theme (ThemeId), one row per wish (Wish, the value the theme keeps in ProgValue).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class WishDrawHeroConfigCategory : ACategory<WishDrawHeroConfig>
	{
		public static WishDrawHeroConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The wish is one of the theme's.
		/// </summary>
		public bool Exists(int themeId, int wish)
		{
			foreach (WishDrawHeroConfig config in dict.Values)
			{
				if (config.ThemeId == themeId && config.Wish == wish)
				{
					return true;
				}
			}
			return false;
		}
	}

	public class WishDrawHeroConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_Wish;

		// 所属主题（列名为推测）
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		// 许愿的英雄（列名为推测）
		public int Wish { get { Initialize(); return m_Wish; } protected set { m_Wish = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			Wish = QueryInt("Wish");
			return base.Initialize();
		}
	}
}
