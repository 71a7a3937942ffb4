/*
 * Enumerations for the assistant feature: a top-level tag (Convenient, Challenge, Shop) and the
 * entry codes that sit under each tag. Every member has an explicit number, so reordering members
 * does not change their values.
 */
namespace ETHotfix
{
	#region 小助手

	/// <summary>
	/// 挑战大分类
	/// </summary>
	public enum AssistantChallengeEvent
	{
		/// <summary>
		/// Numbering starts at 1 and skips 3, and Flag sits apart at 99.
		/// </summary>
		DailyBoss = 1,
		LegionBoss = 2,
		Dice = 4,
		Tohno = 5,
		ZoneDan = 6,
		GloryJourney = 7,
		ChallengeDungeon = 8,
        Maze = 9,
		Flag = 99,
	}

	/// <summary>
	/// 便捷大分类
	/// </summary>
	public enum AssistantConvenientEvent
	{
		NormalDraw = 0,
		TimeDraw = 1,
		Friend = 2,
		PowerWorship = 3,
		TowerWorship = 4,
		ZoneDanWorship1 = 5,
		ZoneCupWorship = 6,
		Tower = 7,
		Gold = 8,
		Lode = 9,
		LegionDonate = 10,
		ArkLab = 11,
		CastlePeak = 12,
		Remnant = 13,
		Relic = 14,
		LadderWorship = 15,
	}

	/// <summary>
	/// 商店大分类
	/// </summary>
	public enum AssistantShop
	{
		DailyShop = 0,
		DismissShop = 1,
		LadderShop = 2,
		LegionShop = 3,
		CastlePeakShop = 4,
		ZoneDanShop = 5,
        DiceShop = 6,
        ZoneCupShop = 7,
	}

	/// <summary>
	/// 大分类标识
	/// </summary>
	public enum AssistantTag
	{
		Convenient = 0,
		Challenge = 1,
		Shop = 2,
	}

	#endregion
}
