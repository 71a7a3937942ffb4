using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The draw pools of a wish draw theme (ThemeId) by wish and pool index (Pool), each row
	/// a pool with its items (BonusIdn/BonusNumn).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class WishDrawPropConfigCategory : ACategory<WishDrawPropConfig>
	{
		public static WishDrawPropConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The pool of the wish at index, or null.
		/// </summary>
		public WishDrawPropConfig GetPool(int themeId, int wish, int index)
		{
			foreach (WishDrawPropConfig config in dict.Values)
			{
				if (config.ThemeId == themeId && config.Wish == wish && config.Pool == index)
				{
					return config;
				}
			}
			return null;
		}
	}

	public class WishDrawPropConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_Wish;
		protected int m_Pool;

		// 所属主题（列名为推测）
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		// 许愿的英雄（列名为推测）
		public int Wish { get { Initialize(); return m_Wish; } protected set { m_Wish = value; } }
		// 奖池序号（列名为推测）
		public int Pool { get { Initialize(); return m_Pool; } protected set { m_Pool = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			Wish = QueryInt("Wish");
			Pool = QueryInt("Pool");
			return base.Initialize();
		}
	}
}
