namespace ETModel
{
	/// <summary>
	/// 主题活动的主题ID（ThemesConfig.ThemeId / ThemePoolConfig 的键）。
	/// 首次提交未带配置数据，数值是按名字顺序的猜测，需以配置表为准。
	/// </summary>
	public enum ThemeType
	{
		Base = 1,
		AnniversaryVip,
		ChallengeConsumeRank,
		ChallengeRank,
		ChallengeRechargeRank,
		CollectCard,
		ExerciseDouble,
		GamingPartner,
		GuCiGuoYun,
		GuildGvgPK,
		GuildWar,
		HeroShopVip,
		LegionAidAdd,
		LegionBossFinish,
		LegionDonateCountInWeek,
		MarketDraw,
		PaperKite,
		ShuGuangYuBei,
		ThemeRush,
		WishDrawSealedWeapon,
	}
}
