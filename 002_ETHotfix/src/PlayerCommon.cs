namespace ETHotfix
{
	/// <summary>
	/// The role's common profit attributes by name (Role.GetProfitInt, AddArtifactMsg).
	/// </summary>
	public static class PlayerCommon
	{
		// Extra diamonds on the free items of the day and week activities.
		public const string FreeDayDiamondInc = nameof(FreeDayDiamondInc);
		public const string FreeWeekDiamondInc = nameof(FreeWeekDiamondInc);
	}
}
