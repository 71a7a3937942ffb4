/*
 * Integer theme IDs that callers pass as plain ints. The numbers run from 1 to 20 in the order
 * they are declared.
 */
namespace ETModel
{
	/// <summary>
	/// 主题活动的主题ID（ThemesConfig.ThemeId / ThemePoolConfig 的键）。
	/// 首次提交未带配置数据，数值是按名字顺序的猜测，需以配置表为准。
	/// 调用处把它当 int 传（GetThemeByType、AddThemeProg），故为整数常量。
	/// </summary>
	public static class ThemeType
	{
		/// <summary>
		/// These are const ints, so each value is compiled into every caller. Changing a number
		/// only takes effect in callers after they are rebuilt.
		/// </summary>
		public const int Base = 1;
		public const int AnniversaryVip = 2;
		public const int ChallengeConsumeRank = 3;
		public const int ChallengeRank = 4;
		public const int ChallengeRechargeRank = 5;
		public const int CollectCard = 6;
		public const int ExerciseDouble = 7;
		public const int GamingPartner = 8;
		public const int GuCiGuoYun = 9;
		public const int GuildGvgPK = 10;
		public const int GuildWar = 11;
		public const int HeroShopVip = 12;
		public const int LegionAidAdd = 13;
		public const int LegionBossFinish = 14;
		public const int LegionDonateCountInWeek = 15;
		public const int MarketDraw = 16;
		public const int PaperKite = 17;
		public const int ShuGuangYuBei = 18;
		public const int ThemeRush = 19;
		public const int WishDrawSealedWeapon = 20;
	}
}
