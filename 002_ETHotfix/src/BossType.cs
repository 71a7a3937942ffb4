namespace ETHotfix
{
	/// <summary>
	/// The states of the mine (lode) boss of a role (PlayerProfile.LodeBossType). The numbers are
	/// guessed from the commands' literal checks: the init command sets 1 when a boss is found and
	/// 3 when none is, the night reset sets 0, a first win moves 1 to 2 for six hours.
	/// </summary>
	public static class BossType
	{
		public const int 未通过 = 0;
		public const int 可挑战 = 1;
		public const int 小时内 = 2;
		public const int 自身已通关 = 3;
	}
}
