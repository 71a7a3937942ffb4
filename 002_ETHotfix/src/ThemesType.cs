namespace ETHotfix
{
	/// <summary>
	/// The theme types (ThemesConfig Type) the code looks themes up by (GetThemeByType, GetThemeList).
	/// The first commit brings no config data: the numbers are guessed, in name order.
	/// </summary>
	public enum ThemesType
	{
		Anniversary = 1,
		CampWar,
		CarnivalMain,
		CarnivalPass,
		ChainGift,
		Gashapon,
		GodFall,
		GrowingMarketMain,
		Halloween,
		HeroActiveMain,
		HeroActiveMain2,
		HeroBoost,
		HeroShop,
		IceSnowMain,
		KRMarket,
		KuroshioAction1,
		RallyMain,
		RallyMatch,
		RallyRush,
		SevenJoy,
		ShapeActiveMain,
		Spring,
		SpringOuting,
		ThroneActiveMain,
		VoidClash,
		WelcomeBackMain,
		YummyMain,
	}
}
