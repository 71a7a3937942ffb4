namespace Supper.Core
{
	// The numbered names the repair lists (RepairDorneTra, RepairJalleRo) use. The three branch
	// shops and their unlocks are those RepairHive's same repairs name (UnlockType.RaceShop,
	// ZoneCupShop, GodFallShop; shops 9, 17 and 26); no other number can be worked out from the
	// code: each other list is numbered in order from 1 (EQuality from 6).

	public enum EActivityType
	{
		超级单日充值 = 1,
	}

	/// <summary>
	/// Unlock ids, passed straight to Role.IsUnlock(int).
	/// </summary>
	public static class EUnlockType
	{
		public const int 竞技支线开启 = (int)ETModel.UnlockType.RaceShop;
		public const int 异域杯赛支线活动商店 = (int)ETModel.UnlockType.ZoneCupShop;
		public const int 神陨支线商店 = (int)ETModel.UnlockType.GodFallShop;
		public const int 英雄之魂修复 = 4;
	}

	public enum EPlayShop
	{
		竞技支线 = 9,
		异域杯赛支线活动商店 = 17,
		神陨支线商店 = 26,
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
