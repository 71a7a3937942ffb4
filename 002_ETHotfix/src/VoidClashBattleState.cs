namespace ETHotfix
{
	/// <summary>
	/// 魔渊鏖战阶段：第 1 到 3 轮战斗（每轮 3 个BOSS，BOSS序号 (轮数 - 1) * 3 + 路线），之后结束（结算、商店按排行限购）
	/// </summary>
	public static class VoidClashBattleState
	{
		public const int Null = 0;

		public const int Battle1 = 1;
		public const int Battle2 = 2;
		public const int Battle3 = 3;

		/// <summary>
		/// guessed: the state after the last round
		/// </summary>
		public const int Over = 4;

		public static bool IsBattle(int state)
		{
			return state >= Battle1 && state < Over;
		}

		public static bool IsOver(int state)
		{
			return state >= Over;
		}
	}
}
