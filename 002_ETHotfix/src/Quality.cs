namespace ETHotfix
{
	/// <summary>
	/// The quality grades of units and items; CollectionUtil compares them.
	/// </summary>
	public enum Quality
	{
		White = 1,
		Green = 2,
		Blue = 3,
		Purple = 4,
		Orange = 5,
		Gold = 6,
		Red = 7,
		Red1 = 8,
		Red2 = 9,
		Red3 = 10,
		Red4 = 11,
		RedPlus = 12,
		Gold4 = 13,
		Black = 14,
		G40Purple = 15,
		G50Gold = 16,
		G60Orange = 17,
		Common = 18,
		Rare = 19,
		Sr = 20,
		Ssr = 21,
		Legendary = 22,
		ChipMutation = 23,
		// The top hero qualities UnitQualityConfigCategory.GetMaxQuality gives (44 for a common force, 53 for the others); names guessed.
		HeroTopCommon = 44,
		HeroTop = 53,
		// 真神: the least quality whose holy item can be activated (ResonanceInfoExtension: HolyItem_UnLock below Black).
		真神limit = Black,
	}
}
