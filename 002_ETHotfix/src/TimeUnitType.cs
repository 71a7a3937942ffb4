namespace ETHotfix
{
	/// <summary>
	/// The units of a period in the theme and activity rows.
	/// </summary>
	public enum TimeUnitType
	{
		Day = 1,
		Hour = 2,
		Minute = 3,
		Daily = 4,
		Weekly = 5,
		Monthly = 6,
	}
}
