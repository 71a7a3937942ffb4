namespace ETHotfix
{
	/// <summary>
	/// The extra rewards of the task reward rows that grow with the player (任务成长奖励): a row's
	/// append bonus is due once the player has reached its condition's value, which
	/// Role.UpdateTaskAppendBonus records under RecordKey.FinishTaskCondition.
	/// </summary>
	public static class TaskAppendBonus
	{
		/// <summary>
		/// The record key of a condition (EContinueType) and its value: condition 1, value 30 gives
		/// 100030. The layout is guessed; values stay below 100000.
		/// </summary>
		public static int BuildKey(int condition, int value)
		{
			return condition * 100000 + value;
		}
	}
}
