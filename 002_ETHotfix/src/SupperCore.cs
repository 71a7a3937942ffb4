namespace Supper.Core
{
	// The numbered names the repair lists (RepairDorneTra, RepairJalleRo) use. No number can be
	// worked out from the code: each list is numbered in order from 1
	// (EQuality from 6).

	public enum EActivityType
	{
		超级单日充值 = 1,
	}

	/// <summary>
	/// Unlock ids, passed straight to Role.IsUnlock(int).
	/// </summary>
	public static class EUnlockType
	{
		public const int 竞技支线开启 = 1;
		public const int 异域杯赛支线活动商店 = 2;
		public const int 神陨支线商店 = 3;
		public const int 英雄之魂修复 = 4;
	}

	public enum EPlayShop
	{
		竞技支线 = 1,
		异域杯赛支线活动商店 = 2,
		神陨支线商店 = 3,
	}

	/// <summary>
	/// Unit qualities; the repair compensates only qualities above 5, so these follow on from 6.
	/// </summary>
	public enum EQuality
	{
		橙卡4 = 6,
		红钻1 = 7,
	}

	public enum EItemType
	{
		钻石 = 1,
		珍稀碎片 = 2,
	}

	public enum EMailType
	{
		Normal = 1,
	}
}
