using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The favoured heroes of a hero grade theme, by its group (the row's Id), in the theme's order.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeHeroFavorConfigCategory : ACategory<ThemeHeroFavorConfig>
	{
		public static ThemeHeroFavorConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeHeroFavorConfig : IConfig
	{
		protected int[] m_HeroList;

		public int[] HeroList { get { Initialize(); return m_HeroList; } protected set { m_HeroList = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			HeroList = QueryIntArrayS("HeroList");
			return base.Initialize();
		}
	}
}
