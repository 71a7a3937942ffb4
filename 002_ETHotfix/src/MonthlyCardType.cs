namespace ETHotfix
{
	/// <summary>
	/// The monthly data's status flags by card (MonthlyData.CheckStatus/SetStatus).
	/// </summary>
	public static class MonthlyCardType
	{
		// The advanced card, activity card 9 (ActivityExtension sets status 1 when card 9 is bought).
		public const int Advanced = 1;
	}
}
