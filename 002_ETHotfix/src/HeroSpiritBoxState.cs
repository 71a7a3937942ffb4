namespace ETHotfix
{
	/// <summary>
	/// Where a hero spirit box stands in its red round (kept in the records 1548, 1549 and 1550 per
	/// box): the draw of the last red, the misses since, and the guard of this round (0 for the
	/// default).
	/// </summary>
	public struct HeroSpiritBoxState
	{
		public int LastRedDraw;

		public int MissCount;

		public int NextGuard;
	}
}
