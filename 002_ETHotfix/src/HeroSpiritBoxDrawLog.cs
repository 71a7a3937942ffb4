namespace ETHotfix
{
	/// <summary>
	/// What one hero spirit box draw went through, for the operation log (HeroSpiritBoxGuard.FormatDrawLog).
	/// </summary>
	public struct HeroSpiritBoxDrawLog
	{
		public int Draw;

		public bool Early;

		public int RedProp;

		public int Guard;

		public HeroSpiritBoxRedSource Source;

		public int Quality;

		public bool IsRed;

		public int NextGuard;
	}
}
