namespace ETModel
{
	/// <summary>
	/// 结算类型: how a ranking board's settlement is rewarded; Daily (1) takes the daily bonus table,
	/// any other the board's main one.
	/// </summary>
	public enum BalanceType
	{
		Daily = 1,
	}
}
