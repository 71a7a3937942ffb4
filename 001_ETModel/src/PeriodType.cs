namespace ETModel
{
	/// <summary>
	/// 排行刷新周期 as an enum (the area boards cast it to their int Period); the same numbers as
	/// TimePeriod.
	/// </summary>
	public enum PeriodType
	{
		Daily = TimePeriod.Daily,
		Limited = TimePeriod.Limited,
	}
}
