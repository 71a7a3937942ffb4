namespace ETHotfix
{
	/// <summary>
	/// What gave a hero spirit box draw its red chance: the dynamic weights, the guard of the
	/// round, or the first red forced.
	/// </summary>
	public enum HeroSpiritBoxRedSource
	{
		Dynamic,
		Guard,
		FirstRed,
	}
}
